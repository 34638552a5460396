/*
 * Drives the yes/no page that writes PM_EN = false. Enter enables the widget and the Next button,
 * and OnNext checks which bound button item holds the user value True. On Yes, a stored DeviceMode
 * sends the flow through the out-of-service page first and marks the mode as Service. With no
 * stored mode, it writes PM_EN right away and picks the next page from the per-item write status.
 * No leads to MethodCompletePage, and neither selection leads to MethodCancelledPage.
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
    /// This class handles PM TB control mode disable Option page
    /// </summary>
    class APIDisableOption : MethodPage
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">ILogger</param>
        public APIDisableOption(ILogger logger) : base(logger)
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
                _Log.Error("APIDisableOption:Enter: Wizard Not Found, Wizard is null", LogType.FileOnly);
                return;
            }
            // Input and the Next action are enabled on entry so the user can pick Yes or No and
            // reach OnNext.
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
                _Log.Error("APIDisableOption:OnNext:Controller is null", LogType.FileOnly);
                return;
            }
            // DeviceMode is read before the buttons are examined. APIGetFlow stores a value in it
            // when IsDeviceTBAUTO is enabled, and whether it is null decides between the two Yes
            // paths below.
            object optionSelected = Controller.GetObject("DeviceMode");
            DataItemCollection method_options = Controller.BindableItemCollection;
            if (method_options == null)
            {
                _Log.Error("APIDisableOption:OnNext:Failed to navigate, BindableItemCollection is null", LogType.FileOnly);
                return;
            }

            // A button counts as chosen only when its item exists and its UserValue prints exactly
            // "True", the text form of boolean true; a null value or a differently cased "true"
            // does not match.
            if ((method_options.Contains("btn_Yes")) && (method_options["btn_Yes"].UserValue != null && method_options["btn_Yes"].UserValue.ToString() == "True"))
            {
                if (optionSelected != null)
                {
                    // Storing Service tells the later return-to-auto pages that the block was
                    // taken out of auto and must be put back.
                    Controller.SetObject("DeviceMode", (int)DeviceMode.Service);
                    Wizard.AddMethodPage("APIToDiableflowOutOfServiceFlowPage");
                    callback();
                }
                else
                {
                    // Storing Auto makes the later return-to-auto pages skip the mode change and
                    // go straight to MethodCompletePage.
                    Controller.SetObject("DeviceMode", (int)DeviceMode.Auto);
                    ItemValueCollection PMEnableParam = new ItemValueCollection();
                    PMEnableParam.Add(new ItemValue(DeviceVariables.PM_EN, false));
                    // The write result arrives in the delegate; OnNext returns without calling
                    // callback, so the wizard advances only from inside it.
                    Controller.WriteAsync(new OperationContext() { Priority = Priorities.Normal}, PMEnableParam,
                    delegate(WriteResponse apiWriteResponse)
                    {
                        if (Wizard == null || Controller == null)
                            return;

                        // A null response or ResultCollection is logged, and the delegate returns
                        // without adding a page or calling callback.
                        if (apiWriteResponse == null || apiWriteResponse.ResultCollection == null)
                        {
                            _Log.Error("APIDisableOption :: OnNext : apiWriteResponse or apiWriteResponse.ResultCollection is Null", LogType.FileOnly);
                            return;
                        }

                        // An error status on PM_EN leads to BadStatusAbortPage and a good one to
                        // APIisDisabledFlowPage; a result set without PM_EN also leads to
                        // BadStatusAbortPage.
                        if (apiWriteResponse.ResultCollection.Contains(DeviceVariables.PM_EN))
                        {
                            if (StatusCode.IsError(apiWriteResponse.ResultCollection[DeviceVariables.PM_EN].StatusCode))
                            {
                                _Log.Error("APIDisableOption::OnNext:Failed to write Device TB target value", LogType.FileOnly);
                                Wizard.AddMethodPage("BadStatusAbortPage");
                                callback();
                                return; 
                            }
                            Wizard.AddMethodPage("APIisDisabledFlowPage");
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
                // Reached when neither item carries True, for example when both items are missing;
                // the method is then cancelled.
                _Log.Error("APIDisableOption::OnNext:Cannot find controls.", LogType.FileOnly);
                Wizard.AddMethodPage("MethodCancelledPage");
                callback();
                return;
            }
        }
        #endregion
    }
}
