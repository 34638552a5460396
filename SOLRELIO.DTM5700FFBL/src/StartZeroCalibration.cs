/*
 * Starts zero calibration when the user presses Next: the page swaps its instruction text for a
 * started message and writes 1 to ZERO_CAL. A write error leads to the abort page. On success, the
 * abort method is chosen by whether PerformAutoZeroFlow stored blockmodeVal, and then the status
 * page is queued. The wizard callback is invoked after the page is added.
 */
using System;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Device;
using SOLRELIO.UI;


namespace SOLRELIO.DTM5700FFBL
{
    public class StartZeroCalibration : MethodPage
    {
        #region "constructor"

        public StartZeroCalibration(ILogger logger)
            : base(logger)
        #endregion
        {
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
                return;

            // Cancel is the only action while the write is pending.
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
            HideOrShowControl("ZeroCalibText", false);
            HideOrShowControl("ZeroCalibStarted", true);

            ItemValueCollection itemcol = new ItemValueCollection();
            // The command is a single write of the value 1 to ZERO_CAL.
            itemcol.Add(new ItemValue("ZERO_CAL", 1));
            Controller.WriteAsync(new OperationContext() { Priority = Priorities.High, OperationMode = OperationMode.Online },
                itemcol, new SOLRELIO.Delegates.DeviceWriteCallback(delegate(WriteResponse writeResponse)
                {
                    if (Controller == null || Wizard == null)
                        return;
                    // A missing response is only logged, and the wizard does not advance.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("StartZeroCalibration :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.", LogType.Application);
                        return;
                    }

                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error(String.Format("StartZeroCalibration :: OnNext : Write is Failed , Response code : {0}", writeResponse.Status.Code), LogType.Application);
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback.Invoke();
                        return;
                    }

                    if ((Wizard != null) && (Controller != null))
                    {
                        // blockmodeVal is set only when the Measurement block was in Auto at the
                        // start of the flow. In that case the ReturnToAutoMode abort added in
                        // PerformAutoZeroEnableOOS is replaced by ReturnToAutoModePage. Otherwise
                        // AbortKeepModeOSSPage is registered.
                        Object blockmodeVal = Controller.GetObject("blockmodeVal");
                        if (null != blockmodeVal)
                        {
                            Wizard.RemoveAbortMethod("ReturnToAutoMode");
                            Wizard.AddAbortMethod("ReturnToAutoModePage", true);
                        }
                        else
                        {
                            Wizard.AddAbortMethod("AbortKeepModeOSSPage", true);
                        }
                        Wizard.AddMethodPage("ZeroCalibrationStatusPage");
                    }
                    callback.Invoke();
                }));

        }

        /// <summary>
        /// Toggles visibility only for StaticTextBlock controls; missing controls or controls of
        /// other types are skipped.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock text = control as StaticTextBlock;
                if (text != null)
                {
                    text.Visible = status;
                }
            }
        }

    }

}
