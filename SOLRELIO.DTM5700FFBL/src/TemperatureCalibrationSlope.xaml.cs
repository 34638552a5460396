/*
 * Finishes the temperature slope method. On Next, any invalid hot item clears the queued pages and
 * routes to SlopeBadStatusPage. Otherwise the widget is disabled, only Cancel is offered, and
 * pending edits are written first if the controller is dirty. After that write, or straight away
 * if nothing is dirty, the shared "blockmodeVal" object decides the ending. If it is null the page
 * goes to MethodCompletePage. If it is set, the page swaps layouts, removes ReturnToAutoMode and
 * asks ChangeBlockModeStatus to return the measurement transducer block to auto mode, then queues
 * MethodCompletePage or NotAbleToSetAutoPage.
 */
using SOLRELIO.Util;
using SOLRELIO.Core;
using SOLRELIO.Controls;
using SOLRELIO.Delegates;
using SOLRELIO.Data;
using System.Windows;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Common;


namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Interaction logic for TemperatureCalibrationSlope.xaml
    /// </summary>
    ///    
    public class TemperatureCalibrationSlope : MethodPage
    {
        /// <summary>
        /// Kept so ChangeBlockModeStatus can be built with the same logger the base class receives.
        /// </summary>
        ILogger _Logger;
        public TemperatureCalibrationSlope(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }
            // Any invalid hot item sends the user to the slope bad-status page instead of writing
            // anything to the device.
            bool isValidItemInInvalid = Controller.IsInValidHotItemsExist();
            if (isValidItemInInvalid)
            {
                Wizard.RemoveAllPages();

                if (Wizard == null)
                {
                    _Log.Error("TemperatureCalibrationSlope :: OnNext : Wizard is null.", LogType.FileOnly);
                    return;
                }

                Wizard.AddMethodPage("SlopeBadStatusPage");
                callback.Invoke();
                return;
            }


            // From here the user can only cancel, and the widget stays disabled while the write
            // and the mode change run.
            Wizard.IsWidgetEnabled = false;
            // Drops any queued SlopeBadStatusPage before the normal path adds its own next page.
            Wizard.RemovePage("SlopeBadStatusPage");
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);


            // Only its presence is tested, never its value. The flow pages shown here store it
            // when the transducer block was found in AUTO.
            object blockVal = Controller.GetObject("blockmodeVal");

            ChangeBlockModeStatus changeStatus = new ChangeBlockModeStatus(Controller, _Logger);

            // With pending edits, the mode restore runs inside the write callback. With none, the
            // same restore logic runs directly in the else branch below.
            if (Controller.IsDirty)
            {
                Controller.WriteHotItemsAsync(Priorities.Normal, delegate(SOLRELIO.Client.WriteResponse writeResponse)
                {

                    if (Controller == null || Wizard == null)
                    {
                        return;
                    }

                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("TemperatureCalibrationSlope :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.", LogType.FileOnly);
                        return;
                    }

                    // A failed write goes to SlopeBadStatusPage and skips the mode change
                    // entirely.
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error("TemperatureCalibrationSlope :: OnNext : Write is Failed, Response code : " + writeResponse.Status.Code, LogType.FileOnly);
                        Wizard.AddMethodPage("SlopeBadStatusPage");
                        callback.Invoke();
                        return;
                    }
                    // The block was not in AUTO at the start, so there is no mode to restore.
                    if (blockVal == null)
                    {
                        Wizard.AddMethodPage("MethodCompletePage");
                        callback.Invoke();
                        return;
                    }
                    if (changeStatus != null)
                    {
                        // Hides the slope entry layout and shows the second layout while the mode
                        // change is in progress.
                        HideOrShowControl("SlopeLayout", false);
                        HideOrShowControl("SlopeLAyout2", true);
                        // Removed because this step now returns the block to auto itself.
                        Wizard.RemoveAbortMethod("ReturnToAutoMode");
                        // The two strings are the descriptions of the measurement transducer
                        // block's target and actual mode parameters. Both callback outcomes queue
                        // a page and invoke the wizard callback.
                        changeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                        {

                            if (Controller == null || Wizard == null)
                            {
                                return;
                            }

                            if (resultCallback)
                            {
                                Wizard.AddMethodPage("MethodCompletePage");
                                callback.Invoke();
                            }
                            else
                            {
                                Wizard.AddMethodPage("NotAbleToSetAutoPage");
                                callback.Invoke();
                            }

                        }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(),
                                                       EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());

                    }
                });
            }
            else
            {
                // Same decision as the dirty path, but reached without writing. A null
                // blockmodeVal clears the queued pages before queuing MethodCompletePage.
                if (blockVal == null)
                {
                    Wizard.RemoveAllPages();

                    if (Wizard == null)
                    {
                        _Log.Error("TemperatureCalibrationSlope :: OnNext : Wizard is null.", LogType.FileOnly);
                        return;
                    }

                    Wizard.AddMethodPage("MethodCompletePage");
                    callback.Invoke();
                    return;
                }
            
                // Mirrors the mode restore in the write callback above: same layouts, same
                // abort-method removal, same two result pages.
                if (changeStatus != null)
                {
                    HideOrShowControl("SlopeLayout", false);
                    HideOrShowControl("SlopeLAyout2", true);
                    Wizard.RemoveAbortMethod("ReturnToAutoMode");
                    changeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                    {

                        if (Controller == null || Wizard == null)
                        {
                            return;
                        }

                        if (resultCallback)
                        {
                            Wizard.AddMethodPage("MethodCompletePage");
                            callback.Invoke();
                        }
                        else
                        {
                            Wizard.AddMethodPage("NotAbleToSetAutoPage");
                            callback.Invoke();
                        }

                    }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(),
                                                   EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());

                }

            }

        }

        // To Hide and Show StackLayout
        void HideOrShowControl(string name, bool status)
        {
            // Looks up a named control through the controller and sets its visibility. An unknown
            // name is ignored.
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                IControl stackLayout = control;
                if (stackLayout != null)
                {
                    stackLayout.Visible = status;
                }
            }
        }

    }
}
