/*
 * Drives the yes/no page that writes PM_EN = true. Enter enables the widget and Next, and OnNext
 * decides from the bound btn_Yes and btn_No items. On Yes, a stored DeviceMode routes through
 * APIToEnableflowOutOfServiceFlowPage after marking the mode as Service. Without a stored mode,
 * the page marks Auto, writes PM_EN directly, and lets the write's per-item status choose between
 * APIisEnabledFlowPage and BadStatusAbortPage. No completes the method, and a missing choice
 * cancels it.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// This class handles PM TB control mode Enable option
    /// </summary>
    class APIEnableOption : MethodPage
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">ILogger</param>
        public APIEnableOption(ILogger logger)
            : base(logger)
        { }
        #endregion

        #region Enter

        /// <summary>
        /// Enter function
        /// </summary>
        public override void Enter()
        {
            if (Wizard == null)
            {
                _Log.Error("APIEnableOption:Enter: Wizard Not Found, Wizard is null", LogType.FileOnly);
                return;
            }
            // Enabling input and the Next action lets the user choose before OnNext runs.
            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }
        #endregion

        #region OnNext
        /// <summary>
        /// OnNext function
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
            {
                _Log.Error("APIEnableOption:OnNext: Controller is null", LogType.FileOnly);
                return;
            }

            // APIGetFlow stores DeviceMode when IsDeviceTBAUTO is enabled, and before this page's
            // name is passed on; a non-null value here selects the out-of-service path on Yes.
            object optionSelected = Controller.GetObject("DeviceMode");
            DataItemCollection method_options = Controller.BindableItemCollection;
            if (method_options == null)
            {
                _Log.Error("APIEnableOption:OnNext:Failed to navigate, BindableItemCollection is null", LogType.FileOnly);
                return;
            }

            // The item must exist and its UserValue must render exactly as "True"; null, false or
            // other text counts as not chosen.
            if ((method_options.Contains("btn_Yes")) && (method_options["btn_Yes"].UserValue != null && method_options["btn_Yes"].UserValue.ToString() == "True"))
            {

                if (optionSelected != null)
                {
                    // Service marks that the block will be taken out of auto, so
                    // ApiEnabledReturnToAutoEnabled later restores it.
                    Controller.SetObject("DeviceMode", (int)DeviceMode.Service);
                    Wizard.AddMethodPage("APIToEnableflowOutOfServiceFlowPage");
                    callback();
                }
                else
                {
                    // Auto tells the later return-to-auto page that no mode change is needed, so
                    // it queues MethodCompletePage.
                    Controller.SetObject("DeviceMode", (int)DeviceMode.Auto);
                    ItemValueCollection PMEnableParam = new ItemValueCollection();
                    PMEnableParam.Add(new ItemValue(DeviceVariables.PM_EN, true));
                    // This write is tagged OperationMode.Online in its OperationContext. Its
                    // result is handled in the delegate, which alone calls callback on this path.
                    Controller.WriteAsync(new OperationContext() { Priority = Priorities.Normal, OperationMode = OperationMode.Online }, PMEnableParam,
                    delegate(WriteResponse apiWriteResponse)
                    {
                        if (Wizard == null || Controller == null)
                            return;

                        // With a null response or ResultCollection the delegate logs and returns,
                        // adding no page and not calling callback.
                        if (apiWriteResponse == null || apiWriteResponse.ResultCollection == null)
                        {
                            _Log.Error("APIEnableOption :: OnNext: apiWriteResponse or apiWriteResponse.ResultCollection is null", LogType.FileOnly);
                            return;
                        }

                        // Three outcomes: PM_EN with an error status goes to BadStatusAbortPage,
                        // PM_EN with a good status goes to APIisEnabledFlowPage, and a missing
                        // PM_EN entry goes to BadStatusAbortPage.
                        if (apiWriteResponse.ResultCollection.Contains(DeviceVariables.PM_EN))
                        {
                            if (StatusCode.IsError(apiWriteResponse.ResultCollection[DeviceVariables.PM_EN].StatusCode))
                            {
                                _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value", LogType.FileOnly);
                                Wizard.AddMethodPage("BadStatusAbortPage");
                                callback();
                                return;
                            }
                            Wizard.AddMethodPage("APIisEnabledFlowPage");
                            callback();
                            return;
                        }
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    });
                }
            }
            else
            {
                if ((method_options.Contains("btn_No")) && (method_options["btn_No"].UserValue != null && method_options["btn_No"].UserValue.ToString() == "True"))
                {
                    Wizard.AddMethodPage("MethodCompletePage");
                    callback();
                    return;
                }

                // Neither btn_Yes nor btn_No holds True, including when the items are absent, so
                // the method is cancelled.
                _Log.Error("APIEnableOption::OnNext:Cannot Find Controls", LogType.FileOnly);
                Wizard.AddMethodPage("MethodCancelledPage");
                callback();
                return;
            }
        }
        #endregion
    }
}
