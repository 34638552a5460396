/*
 * Abort page that stops an auto zero and returns the measurement transducer block to auto mode in
 * a single device write. Enter stores the shared "AutoZeroAborted" object, which makes
 * ZeroCalibrationStatus drop its pending results. It then writes ZERO_CAL as 0 together with the
 * block's target parameter set to auto mode. Only when the target parameter's own result is
 * present and not an error does the page swap its text and enable Finish. Any other outcome is
 * only logged or ignored, and the page stays as it is.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using System;
    using System.Linq;
    using SOLRELIO.Controls;
    using SOLRELIO.UI;
    using SOLRELIO.Device;
    using SOLRELIO.Data;
    using SOLRELIO.Common;
    using SOLRELIO.Client;
    using SOLRELIO.Delegates;
    using SOLRELIO.Util;
    using SOLRELIO.Core;

    public class ReturnToAutoModePage : MethodPage
    {
        #region Constructor
       /// <summary>
       ///  Initialies the class with the logger
       /// </summary>
       /// <param name="logger"></param>
        public ReturnToAutoModePage(ILogger logger)
            : base(logger)
        {
        }
        #endregion

        #region Public Methods
       /// <summary>
       ///  This method would initialize any values when the wizard is entered
       /// </summary>
        public override void Enter()
        {
            // If controller is null, do nothing
            if (Controller == null)
            {
                return;
            }
            // to avoid showing the old graph data measured in previous page
            Controller.SetObject("AutoZeroAborted", 1);

            // Both button states are set before the write starts, while the outcome is still
            // unknown.
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
            Wizard.SetActionButtonState(MethodPageButtonState.AbortMethod);

            // Creating Value Collection to have ZERO_CAL Value set to 0
            ItemValueCollection itemValueCollection = new ItemValueCollection();
            itemValueCollection.Add(new ItemValue("ZERO_CAL", 0));
            // Both items go in one collection, so stopping the zero and changing the mode travel
            // in the same high-priority online write. The item name is the enum description of
            // MeasurementTBTargetParam.
            itemValueCollection.Add(new ItemValue(EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam), DTM5700FFConstants.ModeAuto));


            Controller.WriteAsync(new OperationContext
            {
                Priority = Priorities.High,
                OperationMode = OperationMode.Online
            }, itemValueCollection, delegate(WriteResponse writeResponse)
            {
                if (Controller == null || Wizard == null)
                {
                    return;
                }
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error("ReturnToAutoModePage :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }
                // Only the target parameter's result decides success; the overall response status
                // is not checked. If the collection has no entry under that name, nothing changes
                // and Finish is never enabled.
                if (writeResponse.ResultCollection.Contains(EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam)))
                {
                    if (StatusCode.IsError(writeResponse.ResultCollection[EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam)].StatusCode))
                    {
                        // On a failed mode write the page keeps its progress text and offers no
                        // Finish button.
                        _Log.Error("ReturnToAutoModePage::Enter:Failed to write Device TB target value", LogType.FileOnly);
                        return;
                    }
                    HideOrShowControl("Returntoautomode", false);
                    HideOrShowControl("CancelPage", true);
                    Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                }
            });
        }
       #endregion

        #region Private Methods

        /// <summary>
        /// Same rule as the other pages: only a StaticTextBlock found under the given name is shown
        /// or hidden.
        /// </summary>
        private void HideOrShowControl(String name, Boolean status)
        {
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock staticBlocktemp = control as StaticTextBlock;
                if (staticBlocktemp != null)
                {
                    staticBlocktemp.Visible = status;
                }
            }
        }

        #endregion
    }
}
