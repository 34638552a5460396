/*
 * Restores the factory zero, taking the measurement transducer block out of service around the
 * request when it starts in auto. FactoryZeroFlow reads the write-lock and measurement-block-auto
 * flags and stores "blockmodeVal" when the block is in auto. RestoreFactoryEnableOOS switches the
 * block to OOS and registers ReturnToAutoMode as the abort method. RestoreFactoryZero writes
 * ZERO_RESTORE_FACTORY = 1 as soon as Next is pressed, with no yes/no question.
 * FactoryZeroRestored removes the abort method and writes auto mode back only when the stored
 * object is present.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// This class describes the flow of the Restore Factory Zero method
    /// </summary>
    public class FactoryZeroFlow : MethodPage
    {
        // Public constructor
        public FactoryZeroFlow(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// This method describes the flow of event
        /// </summary>
        /// <param name="callback"></param>
        public override void GetFlow(GenericCallback callback)
        {
            // Each flag tested in the callback below is one of the two names added here.
            ReadFeatures _ReadFeatures = new ReadFeatures(Controller, _Log);
            List<string> listFeatures = new List<string>();
            listFeatures.Add("IsMeasurementTBAUTO");
            listFeatures.Add("IsWriteLockEnabled");
            _ReadFeatures.VerifyFeatureRead((bool resultCallBack) =>
            {
                // If the controller or device is gone when the read completes, callback is not
                // invoked and no page is chosen.
                if (Controller == null || Controller.Device == null)
                {
                    return;
                }

                if (resultCallBack)
                {
                    // Write lock is checked first, so a write-locked device in auto never stores
                    // "blockmodeVal".
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("WriteLockEnabledFlowPage");
                        return;
                    }
                    if (Controller.Device.IsFeatureEnabled("IsMeasurementTBAUTO"))
                    {
                        // This is the only place the object is stored; FactoryZeroRestored
                        // compares it only with null.
                        Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
                        callback("EnableOOSPage");
                        return;
                    }

                    // The block is not in auto, so the request page is shown directly with no mode
                    // change.
                    callback("RestoreFactoryZeroPage");
                    return;
                }
                else
                {
                    _Log.Error("FactoryZeroFlow :: GetFlow : Features are not enabled.", LogType.Application);
                    // Unlike the configuration restore, a failed feature read ends on
                    // BadStatusAbortPage rather than CancelPage.
                    callback("BadStatusAbortPage");
                    return;
                }
            }, listFeatures);
        }
    }
    /// <summary>
    /// This class describes RestoreFactoryEnableOOS Object
    /// </summary>
    public class RestoreFactoryEnableOOS : MethodPage
    {
        private ILogger _Logger;
        // Public constructor
        public RestoreFactoryEnableOOS(ILogger logger) : base(logger)
        {
            // Kept to pass to ChangeBlockModeStatus; errors are logged through the base class
            // _Log.
            _Logger = logger;
        }

        /// <summary>
        /// On-Next event handler. Call-back method which can load the next Callback
        /// </summary>
        /// <param name="callback">LoadNextCallback delegate object</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // This page also requires the wizard. If anything is missing it neither changes mode
            // nor advances.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                return;
            }

            ///Changes the device mode to OOS
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            // The buttons were disabled just before this, and the page advances only when the
            // ChangeToOOSMode result arrives.
            var changeblockmode = new ChangeBlockModeStatus(Controller, _Logger);

            if (changeblockmode != null)
            {
                changeblockmode.ChangeToOOSMode(delegate (bool resultCallback)
                {
                    if (Controller == null || Wizard == null)
                    {
                        return;
                    }
                    // On failure the zero restore is never requested and the wizard moves to
                    // NotAbleToSetOOSPage.
                    if (!resultCallback)
                    {
                        _Log.Error("RestoreFactoryEnableOOS :: OnNext :  Failed to write Device TB target value", LogType.Application);
                        Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        callback();
                        return;
                    }
                    else
                    {
                        // The abort method is registered only after the block reaches OOS;
                        // FactoryZeroRestored removes it before restoring auto mode.
                        Wizard.AddAbortMethod("ReturnToAutoMode", true);
                        Wizard.AddMethodPage("RestoreFactoryZeroPage");
                        callback();
                        return;
                    }
                }, DeviceBlockConfigParam.MeasurementTBTargetParam.GetEnumDescription().ToString(),
                DeviceBlockConfigParam.MeasurementTBActualParam.GetEnumDescription().ToString());
            }
        }
    }

    /// <summary>
    /// This class describes Restore Factory class
    /// </summary>
    public class RestoreFactoryZero : MethodPage
    {
        // Public constructor
        public RestoreFactoryZero(ILogger logger) : base(logger)
        {
        }

        public override void Enter()
        {
            if (Wizard == null || Controller == null)
            {
                return;
            }

            // Next is enabled on entry; the request is written only when the user presses it.
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// On-Next event handler. Call-back method which can load the next Callback
        /// </summary>
        /// <param name="callback">LoadNextCallback delegate object</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
            {
                return;
            }

            // The buttons stay disabled until the write response arrives.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            // The request is a single item, ZERO_RESTORE_FACTORY set to 1, sent online with high
            // priority.
            var PushValue = new ItemValueCollection
            {
                new ItemValue("ZERO_RESTORE_FACTORY", 1),
            };

            //Performs a Write Asyc invoke to trigger the Factory Zero request
            Controller.WriteAsync(new OperationContext
            {
                Priority = Priorities.High,
                OperationMode = OperationMode.Online,
            }, PushValue, delegate (WriteResponse writeresponse)
            {
                // A response that arrives after the controller, device or wizard is gone is
                // dropped without advancing.
                if (Controller == null || Controller.Device == null || Wizard == null)
                {
                    return;
                }

                // A missing response or result collection is only logged; callback is not called
                // and the wizard stays on this page.
                if (writeresponse == null || writeresponse.ResultCollection == null)
                {
                    _Log.Error("RestoreFactoryZero :: OnNext : writeresponse or  writeresponse.ResultCollection is Null.", LogType.Application);
                    return;
                }

                // Only the overall write status is tested, not each entry in ResultCollection.
                if (StatusCode.IsError(writeresponse.Status))
                {
                    _Log.Error(string.Format("RestoreFactoryZero :: OnNext : Write is Failed , Response code : {0}", writeresponse.Status.Code), LogType.Application);
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                    return;
                }

                // On success the wizard always moves to FactoryZeroRestoredPage, which decides
                // whether auto mode must be restored.
                Wizard.AddMethodPage("FactoryZeroRestoredPage");
                callback();
                return;
            });
        }
    }

    /// <summary>
    /// This class describes FactoryZeroRestored Object
    /// </summary>
    public class FactoryZeroRestored : MethodPage
    {
        private ILogger _Logger;
        // Public constructor
        public FactoryZeroRestored(ILogger logger) : base(logger)
        {
            // Passed to ChangeBlockModeStatus when auto mode is restored.
            _Logger = logger;
        }

        public override void Enter()
        {
            if (Wizard == null || Controller == null)
            {
                return;
            }

            // Next is enabled on entry; the mode restore starts only when it is pressed.
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// Restores auto mode if the block mode was changed to OOS
        /// </summary>
        /// <param name="callback">LoadNextCallback. The event handler for any action that
        /// needs to be performed on clicking on "Next" button</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
            {
                return;
            }

            ////Checks if the device block mode code is OOS
            var changeblockmode = new ChangeBlockModeStatus(Controller, _Logger);
            var blockModeVal = Controller.GetObject("blockmodeVal");

            // With no stored "blockmodeVal", the block was never switched to OOS, so the method
            // completes without any mode write.
            if (blockModeVal == null)
            {
                Wizard.AddMethodPage("MethodCompletePage");
                callback();
                return;
            }
            // The restore-complete text is hidden and the returning-to-auto text shown while the
            // mode write runs.
            HideOrShowControl("RestoreComplete", false);
            HideOrShowControl("Returntoautomode", true);
            // The abort method is removed before the restore, so an abort from here does not route
            // to ReturnToAutoMode as well.
            Wizard.RemoveAbortMethod("ReturnToAutoMode");

            if (changeblockmode != null)
            {
                // Both outcomes advance the wizard: success goes to MethodCompletePage and failure
                // to NotAbleToSetAutoPage.
                changeblockmode.ChangeToAutoServiceMode(delegate (bool resultCallback)
                {
                    if (Controller == null || Wizard == null)
                    {
                        return;
                    }

                    if (resultCallback)
                    {
                        Wizard.AddMethodPage("MethodCompletePage");
                        callback();
                        return;
                    }
                    else
                    {
                        Wizard.AddMethodPage("NotAbleToSetAutoPage");
                        callback();
                        return;
                    }
                }, DeviceBlockConfigParam.MeasurementTBTargetParam.GetEnumDescription().ToString(),
                DeviceBlockConfigParam.MeasurementTBActualParam.GetEnumDescription().ToString());
            }
        }

        /// <summary>
        /// Hides or shows status text control.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            // Sets visibility only for an existing control of this name that is a StaticTextBlock;
            // a missing name or another control type is ignored.
            IControl statusControl = Controller.GetControl(name);
            if (statusControl == null)
            {
                return;
            }

            StaticTextBlock textBlockControl = statusControl as StaticTextBlock;
            if (textBlockControl == null)
            {
                return;
            }

            textBlockControl.Visible = status;
            return;
        }
    }
}
