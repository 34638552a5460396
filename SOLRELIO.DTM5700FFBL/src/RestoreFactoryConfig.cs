/*
 * Restores the factory configuration, taking the measurement transducer block out of service
 * around the request when it starts in auto. RestoreFactoryConfigFlow reads the write-lock and
 * measurement-block-auto flags. Write lock ends the method; auto mode stores "blockmodeVal" and
 * routes through RestoreFactoryConfigEnableOOS, which switches the block to OOS and registers
 * ReturnToAutoMode as the abort method. RestoreFactoryConfig reads the user's yes/no answer from
 * the btn_Yes item and, only on yes, writes FACTORY_CONFIG_RESTORE = 1.
 * RestoreFactoryConfigComplete uses the same stored object to decide whether to remove the abort
 * method and write auto mode back.
 */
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
    /// This class describes the flow of the Restore Factory Configuration method
    /// </summary>
    public class RestoreFactoryConfigFlow : MethodPage
    {
        // Public constructor
        public RestoreFactoryConfigFlow(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// Two flags are requested, and write lock is checked before auto mode. A write-locked
        /// device in auto therefore ends on WriteLockEnabledFlowPage without storing
        /// "blockmodeVal".
        /// </summary>
        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures _ReadFeatures = new ReadFeatures(Controller, _Log);
            List<string> listFeatures = new List<string>();
            listFeatures.Add("IsMeasurementTBAUTO");
            listFeatures.Add("IsWriteLockEnabled");

            _ReadFeatures.VerifyFeatureRead((bool resultCallBack) =>
            {
                // If the controller or device is gone when the read completes, no page is chosen.
                if (Controller == null || Controller.Device == null)
                {
                    return;
                }

                if (resultCallBack)
                {
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("WriteLockEnabledFlowPage");
                        return;
                    }
                    if (Controller.Device.IsFeatureEnabled("IsMeasurementTBAUTO"))
                    {
                        // This is the only place the object is stored, and
                        // RestoreFactoryConfigComplete tests it only for null.
                        Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
                        callback("EnableOOSPage");
                        return;
                    }

                    // The block is not in auto, so the flow goes straight to the confirmation page
                    // with no mode change.
                    callback("RestoreFactoryConfig");
                    return;
                }
                else
                {
                    // A failed feature read ends the method on CancelPage.
                    _Log.Error("RestoreFactoryConfigVerifyPage :: GetFlow : Features are not enabled.", LogType.Application);
                    callback("CancelPage");
                    return;
                }
            }, listFeatures);
        }
    }
    /// <summary>
    /// This class changes the block mode to out of service
    /// </summary>
    public class RestoreFactoryConfigEnableOOS : MethodPage
    {
        /// <summary>
        /// Passed to ChangeBlockModeStatus; errors on this page go through the base class _Log.
        /// </summary>
        private ILogger _Logger;
        
        // Public constructor
        public RestoreFactoryConfigEnableOOS(ILogger logger) : base(logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// On-Next event handler. Call-back method which can load the next Callback
        /// </summary>
        /// <param name="callback">LoadNextCallback delegate object</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller or device the page neither changes mode nor advances.
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            ///Changes the device mode to OOS
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            // The mode change targets the measurement transducer block's target and actual
            // parameters, passed by their enum descriptions.
            var changeblockmode = new ChangeBlockModeStatus(Controller, _Logger);

            if (changeblockmode != null)
            {
                changeblockmode.ChangeToOOSMode(delegate (bool resultCallback)
                {
                    // A result that arrives after the controller or wizard is gone is dropped
                    // without advancing.
                    if (Controller == null || Wizard == null)
                    {
                        return;
                    }
                    if (!resultCallback)
                    {
                        // On failure the restore request is never written and the wizard moves to
                        // NotAbleToSetOOSPage.
                        _Log.Error("RestoreFactoryConfigEnableOOS :: OnNext :  Failed to write Measurement TB target value", LogType.Application);
                        Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        callback();
                        return;
                    }
                    else
                    {
                        // The abort method is registered only after the block reaches OOS;
                        // RestoreFactoryConfigComplete removes it before restoring auto mode
                        // itself.
                        Wizard.AddAbortMethod("ReturnToAutoMode", true);
                        Wizard.AddMethodPage("RestoreFactoryConfig");
                        callback();
                        return;
                    }
                }, DeviceBlockConfigParam.MeasurementTBTargetParam.GetEnumDescription().ToString(),
                DeviceBlockConfigParam.MeasurementTBActualParam.GetEnumDescription().ToString());

            }

        }
    }

    /// <summary>
    /// This class writes the Restore Factory Configuration request
    /// </summary>
    public class RestoreFactoryConfig : MethodPage
    {
        // Public constructor
        public RestoreFactoryConfig(ILogger logger) : base(logger)
        {
        }

        public override void Enter()
        {
            // Widgets are enabled so the user can give the yes/no answer before pressing Next.
            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// On-Next event handler. Call-back method which can load the next Callback
        /// </summary>
        /// <param name="callback">LoadNextCallback delegate object</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            // The answer is read from the UserValue of the btn_Yes item. A missing item or value
            // is logged and the page does not advance.
            var outputItem = Controller.GetItem("btn_Yes");
            if (outputItem == null || outputItem.UserValue == null)
            {
                _Log.Error("RestoreFactoryConfig :: OnNext : outputItem or  outputItem.UserValue is Null.", LogType.Application);
                return;
            }
          
            bool isYes = false;
            // bool.TryParse accepts only the text "True" or "False", ignoring case and surrounding
            // whitespace. A value whose string is "1" or "yes" fails, is logged, and leaves the
            // page without advancing.
            if(!bool.TryParse(outputItem.UserValue.ToString(), out isYes))
            {
                _Log.Error(string.Format("RestoreFactoryConfig :: OnNext : Failed to TryParse the object {0}.", outputItem.UserValue), LogType.Application);
                return;
            }        

            // Cancel page will be displayed if the user response is no
            if (!isYes)
            {
                // A "no" answer goes to CancelPage without writing the restore request.
                Wizard.AddMethodPage("CancelPage");
                callback();
                return;
            }

            ///Performs a Write Asyc invoke to trigger the Restore Factory Config request
            Wizard.IsWidgetEnabled = false;
            var PushValue = new ItemValueCollection
            {
                new ItemValue("FACTORY_CONFIG_RESTORE", 1),
            };
            // The request is sent online with high priority.
            Controller.WriteAsync(new OperationContext
            {
                Priority = Priorities.High,
                OperationMode = OperationMode.Online,
            }, PushValue, delegate (WriteResponse writeResponse)
            {
                if (Controller == null || Wizard == null)
                {
                    return;
                }
                // A missing response or result collection is only logged; callback is not called,
                // so the wizard does not advance.
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error("RestoreFactoryConfig :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.", LogType.Application);
                    return;
                }

                // Only the overall write status is tested, not the individual item results.
                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(string.Format("RestoreFactoryConfig :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code), LogType.Application);
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                    return;
                }

                // On success the wizard moves to RestoreConfigCompletePage.
                Wizard.AddMethodPage("RestoreConfigCompletePage");
                callback();
                return;
            });

        }
    }

    /// <summary>
    /// This class describes returns to auto mode if set to OOS
    /// </summary>
    public class RestoreFactoryConfigComplete : MethodPage
    {
        private ILogger _Logger;
        // Public constructor
        public RestoreFactoryConfigComplete(ILogger logger) : base(logger)
        {
            // Passed to ChangeBlockModeStatus when auto mode is restored.
            _Logger = logger;
        }

        /// <summary>
        /// Restores auto mode if the block mode was changed to OOS
        /// </summary>
        /// <param name="callback">LoadNextCallback. The event handler for any action that
        /// needs to be performed on clicking on "Next" button</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }
            ////Checks if the device block mode code is OOS 
            var changeblockmode = new ChangeBlockModeStatus(Controller, _Logger);
            var blockModeVal = Controller.GetObject("blockmodeVal");

            // With no stored "blockmodeVal", the block was never switched, so the method goes
            // straight to MethodCompletePage. Unlike the matrix reset completion, queued pages are
            // not cleared first.
            if (blockModeVal == null)
            {
                Wizard.AddMethodPage("MethodCompletePage");
                callback();
                return;
            }

            // The completion text is swapped for the returning-to-auto text while the mode write
            // runs.
            HideOrShowControl("RestoreConfigComplete", false);
            HideOrShowControl("Returntoautomode", true);
            // The abort method is removed first, so an abort from here does not route to
            // ReturnToAutoMode while this page performs the restore.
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
            // anything else is ignored without logging.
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
