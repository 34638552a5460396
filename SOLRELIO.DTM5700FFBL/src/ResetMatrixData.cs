/*
 * Resets the concentration matrix data on the device, taking the CM transducer block out of
 * service around the reset when it starts in auto. ResetMatrixDataFlow reads four feature flags
 * and picks the first page. When the block is in auto, it stores "blockmodeVal" in the controller;
 * ResetMatrixDataComplete and AbortResetMatrix later test that shared object, only for null, to
 * decide whether auto mode must be restored. ResetMatrixDataEnableOOS switches the block to OOS
 * and registers ReturnCMToAutoMode as the abort method, ResetMatrixData writes CM_CURVE_RESET = 1,
 * and ResetMatrixDataComplete removes the abort method before writing auto mode back itself.
 * ReturnCMToAutoMode restores auto mode on abort and shows the outcome by toggling text blocks.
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
    ///  GetFlow method to verify flow operation
    /// </summary>
    public class ResetMatrixDataFlow : MethodPage
    {
        // Public constructor
        public ResetMatrixDataFlow(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// Requests the four flags in listFeatures and, once they are read, passes exactly one page
        /// name to callback. The checks run in a fixed order, so an earlier condition wins. For
        /// example, a device with write lock on and the block in auto goes to
        /// WriteLockEnabledFlowPage and "blockmodeVal" is not stored. A licensed device with write
        /// lock off, matrix unlocked and the block in auto goes to EnableOOSPage. Every flag tested
        /// in the callback is one of the names added to listFeatures.
        /// </summary>
        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures _ReadFeatures = new ReadFeatures(Controller, _Log);
            List<string> listFeatures = new List<string>();
            listFeatures.Add("IsCMFeatureLicensed");
            listFeatures.Add("IsCMMatrixLocked");
            listFeatures.Add("IsWriteLockEnabled");
            listFeatures.Add("IsCMTBAUTO");
            _ReadFeatures.VerifyFeatureRead((bool resultCallBack) =>
            {
                // If the controller or its device is gone when the read completes, callback is
                // never invoked and the flow picks no page.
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
                    if (!Controller.Device.IsFeatureEnabled("IsCMFeatureLicensed"))
                    {
                        callback("FeatureNotEnabledPage");
                        return;
                    }
                    if (Controller.Device.IsFeatureEnabled("IsCMMatrixLocked"))
                    {
                        callback("ConcMatrixlockedPage");
                        return;
                    }

                    // This is the only place "blockmodeVal" is stored. The later pages compare it
                    // with null, not with ModeAuto, so any stored value makes them restore auto
                    // mode.
                    if (Controller.Device.IsFeatureEnabled("IsCMTBAUTO"))
                    {
                        Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
                        callback("EnableOOSPage");
                        return;
                    }
                    // The block is not in auto, so the reset page is shown directly with no OOS
                    // switch and no abort method set up.
                    callback("ResetMatrixDataPage");
                    return;
                }
                else
                {
                    // A failed feature read ends the method on CancelPage without checking any
                    // flag.
                    _Log.Error("ResetMatrixDataFlow :: GetFlow : Features are not enabled.", LogType.Application);
                    callback("CancelPage");
                    return;
                }
            }, listFeatures);
        }
    }

    /// <summary>
    ///  Class describing method to change block mode to OOS
    /// </summary>
    public class ResetMatrixDataEnableOOS : MethodPage
    {
        /// <summary>
        /// Passed to ChangeBlockModeStatus; errors on this page are written through the base class
        /// _Log instead.
        /// </summary>
        private ILogger _Logger;
        // Public constructor
        public ResetMatrixDataEnableOOS(ILogger logger) : base(logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// Changes the block mode to OOS
        /// </summary>
        /// <param name="callback">LoadNextCallback. The event handler for any action that
        /// needs to be performed on clicking on "Next" button</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller or device the page neither changes mode nor advances.
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            // The buttons are disabled before the asynchronous mode change and are not re-enabled
            // here. The page advances only when the ChangeToOOSMode result arrives and callback is
            // called.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            var changeblockmode = new ChangeBlockModeStatus(Controller, _Logger);

            if (changeblockmode != null)
            {
                // The CM transducer block's target and actual mode parameters are passed by their
                // enum descriptions, and the result comes back as a single success flag.
                changeblockmode.ChangeToOOSMode(delegate (bool resultCallback)
                {
                    if (!resultCallback)
                    {
                        _Log.Error("ResetMatrixDataEnableOOS :: OnNext :  Failed to write Device TB target value", LogType.Application);
                        // On failure the reset write is never reached and the wizard moves to
                        // NotAbleToSetOOSPage.
                        Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        callback();
                        return;
                    }
                    else
                    {
                        // The abort method is registered only once the block has actually reached
                        // OOS. ResetMatrixDataComplete removes it again before it restores auto
                        // mode itself.
                        Wizard.AddAbortMethod("ReturnCMToAutoMode", true);
                        Wizard.AddMethodPage("ResetMatrixDataPage");
                        callback();
                    }
                }, DeviceBlockConfigParam.CMTBTargetParam.GetEnumDescription().ToString(),
                DeviceBlockConfigParam.CMTBActualParam.GetEnumDescription().ToString());
            }
        }
    }

    /// <summary>
    /// Writes the request to reset the concentration matrix data
    /// </summary>
    public class ResetMatrixData : MethodPage
    {
        // Public constructor
        public ResetMatrixData(ILogger logger) : base(logger)
        {
        }

        public override void Enter()
        {
            // Next is enabled on entry; the reset is written only when the user presses it.
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// On-Next event handler. Call-back method which can load the next Callback
        /// </summary>
        /// <param name="callback">LoadNextCallback delegate object</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller the page neither writes nor advances.
            if (Controller == null)
            {
                return;
            }

            // The buttons stay disabled until the write response arrives.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            // Writing 1 to CM_CURVE_RESET is the reset request, sent online with high priority.
            var PushValue = new ItemValueCollection
            {
                new ItemValue("CM_CURVE_RESET", 1),
            };

            Controller.WriteAsync(new OperationContext
            {
                OperationMode = OperationMode.Online,
                Priority = Priorities.High
            },
                PushValue, delegate (WriteResponse writeresponse)
                {
                    // A response that arrives after the controller, device or wizard is gone is
                    // dropped without advancing.
                    if (Controller == null || Controller.Device == null || Wizard == null)
                    {
                        return;
                    }

                    // A missing response or result collection is only logged. Callback is not
                    // called, so the wizard stays on this page with its buttons disabled.
                    if (writeresponse == null || writeresponse.ResultCollection == null)
                    {
                        _Log.Error("ResetMatrixData :: OnNext : writeresponse or  writeresponse.ResultCollection is Null.", LogType.Application);
                        return;
                    }

                    // Only the overall write status is tested; the entries in ResultCollection are
                    // not inspected one by one.
                    if (StatusCode.IsError(writeresponse.Status))
                    {
                        _Log.Error(string.Format("ResetMatrixData :: OnNext : Write is Failed , Response code : {0}", writeresponse.Status.Code), LogType.Application);
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }

                    // On success the method always goes through ResetMatrixDataComplete, which
                    // decides whether auto mode must be restored.
                    Wizard.AddMethodPage("ResetMatrixDataComplete");
                    callback();
                });
        }
    }

    /// <summary>
    /// Completes the method and returns the block to auto mode if it was changed to OOS
    /// </summary>
    public class ResetMatrixDataComplete : MethodPage
    {
        /// <summary>
        /// Passed to ChangeBlockModeStatus when auto mode is restored.
        /// </summary>
        private ILogger _Logger;

        // Public constructor
        public ResetMatrixDataComplete(ILogger logger) : base(logger)
        {
            _Logger = logger;
        }

        public override void Enter()
        {
            // Next is enabled on entry; the mode restore starts only when the user presses it.
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// Restores to auto mode if the device bock mode is changed to OOS
        /// </summary>
        /// <param name="callback">LoadNextCallback. The event handler for any action that
        /// needs to be performed on clicking on "Next" button</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }

            var changeblockmode = new ChangeBlockModeStatus(Controller, _Logger);
            var blockModeVal = Controller.GetObject("blockmodeVal");

            // With no stored "blockmodeVal", the flow never switched the block to OOS. All queued
            // pages are cleared and the method goes straight to MethodCompletePage without
            // touching the block mode.
            if (blockModeVal == null)
            {
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("ResetMatrixDataComplete :: OnNext : Wizard is null.", LogType.Application);
                    return;
                }

                Wizard.AddMethodPage("MethodCompletePage");
                callback();
                return;
            }
            // The completion text is swapped for the returning-to-auto text while the mode write
            // runs.
            HideOrShowControl("ResetMatrixComplete", false);
            HideOrShowControl("Returntoautomode", true);

            // The abort method is removed first, so an abort from here no longer routes to
            // ReturnCMToAutoMode; this page performs the restore itself.
            Wizard.RemoveAbortMethod("ReturnCMToAutoMode");

            if (changeblockmode != null)
            {
                // Both outcomes advance the wizard: success goes to MethodCompletePage and failure
                // to NotAbleToSetAutoPage.
                changeblockmode.ChangeToAutoServiceMode(delegate (bool resultCallback)
                {
                    // If the controller is gone when the result arrives, callback is not called.
                    if (Controller == null)
                    {
                        return;
                    }
                    else if (resultCallback)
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
                }, DeviceBlockConfigParam.CMTBTargetParam.GetEnumDescription().ToString(),
                DeviceBlockConfigParam.CMTBActualParam.GetEnumDescription().ToString());
            }
        }

        /// <summary>
        /// Hides or shows status text control.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            // Looks up the control by name and sets its visibility only when it exists and is a
            // StaticTextBlock. A missing name or another control type is ignored without logging.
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

    /// <summary>
    /// This class is called when the method is aborted
    /// </summary>
    public class AbortResetMatrix : MethodPage
    {
        // Public constructor
        public AbortResetMatrix(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// When the abort button is clicked, loads the ReturnCMToAutoMode page if the block mode was changed, otherwise the cancel page.
        /// </summary>
        /// <param name="callback">LoadNextCallback. The event handler for any action that
        /// needs to be performed on clicking on "Abort" button</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }

            // "blockmodeVal" picks the abort target. When it is unset, the flow found the block
            // not in auto and the method goes to CancelPage. When it is set, the
            // ReturnCMToAutoMode page writes auto back, even if the OOS switch has not happened
            // yet.
            var blockModeVal = Controller.GetObject("blockmodeVal");

            if (blockModeVal == null)
            {
                Wizard.AddMethodPage("CancelPage");
            }
            else
            {
                Wizard.AddMethodPage("ReturnCMToAutoMode");
            }

            // Callback runs on both branches, so an abort always advances.
            callback();
            return;
        }
    }

    /// <summary>
    ///  ReturnCMToAutoMode class if the block mode needs to be changed to Auto
    /// </summary>
    public class ReturnCMToAutoMode : MethodPage
    {
        private ILogger _Logger;
        // Public constructor
        public ReturnCMToAutoMode(ILogger logger) : base(logger)
        {
            _Logger = logger;
        }

        public override void Enter()
        {
            // Enter starts the auto-mode restore as soon as the page is shown, with the action
            // buttons disabled until the result arrives. The outcome is shown by toggling three
            // text blocks.
            if (Controller == null)
            {
                return;
            }

            Wizard.SetActionButtonState(MethodPageButtonState.Back);
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            var changeblockmode = new ChangeBlockModeStatus(Controller, _Logger);

            if (changeblockmode != null)
            {
                changeblockmode.ChangeToAutoServiceMode(delegate (bool resultCallback)
                {
                    if (Controller == null || Wizard == null)
                    {
                        return;
                    }

                    // On failure the not-able-to-set-auto text is shown and Next is enabled so the
                    // user can continue. On success the CancelPage text is shown and Finish is
                    // enabled.
                    if (!resultCallback)
                    {
                        _Log.Error("ReturnCMToAutoMode :: Enter : Failed to write Measurement TB target value", LogType.Application);
                        HideOrShowControl("Returntoautomode", false);
                        HideOrShowControl("NotAbleToSetAuto", true);
                        HideOrShowControl("CancelPage", false);
                        Wizard.SetActionButtonState(MethodPageButtonState.Next);
                        return;
                    }
                    else
                    {
                        HideOrShowControl("Returntoautomode", false);
                        HideOrShowControl("NotAbleToSetAuto", false);
                        HideOrShowControl("CancelPage", true);
                        Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                        return;
                    }
                }, DeviceBlockConfigParam.CMTBTargetParam.GetEnumDescription().ToString(),
                DeviceBlockConfigParam.CMTBActualParam.GetEnumDescription().ToString());
            }
            else
            {
                HideOrShowControl("Returntoautomode", false);
                HideOrShowControl("NotAbleToSetAuto", false);
                HideOrShowControl("CancelPage", true);
                Wizard.SetActionButtonState(MethodPageButtonState.Finish);
            }
        }

        /// <summary>
        /// Hides or shows status text control.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            // Works like ResetMatrixDataComplete.HideOrShowControl: only an existing
            // StaticTextBlock with this name changes visibility.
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
