/*
 * Page that starts the totalizers when the user presses Next. Enter enables the widget and offers
 * Next. OnNext writes 1 to TOT_INV_CON and reads that item's status from the result collection. It
 * then queues StartTotal_AllTotalizersStartedFlowPage on success or BadStatusAbortPage otherwise,
 * and invokes the callback.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    internal class StartTotal_EnablePage : MethodPage
    {
        #region Constructor
        public StartTotal_EnablePage(ILogger logger)
            : base(logger)
        { }

        #endregion Constructor

        #region overrides
        /// <summary>
        /// Does nothing when Wizard or Controller is null, so the widget stays disabled.
        /// </summary>
        public override void Enter()
        {
            if (Wizard == null || Controller == null)
            {
                return;
            }
            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// A null Wizard or Controller returns without callback, both before the write and inside
        /// its response.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Wizard == null || Controller == null)
            {
                return;
            }
            ItemValueCollection valueList = new ItemValueCollection();
            valueList.Add(new ItemValue("TOT_INV_CON", 1));//Enable Totalizer

            // Uses a default OperationContext, unlike the simulation pages, which set offline mode
            // and normal priority.
            Controller.WriteAsync(new OperationContext(), valueList, (response) =>
            {
                if (Wizard == null || Controller == null)
                {
                    return;
                }
                // A missing response or result collection is treated like a failed write and
                // routes to the abort page.
                if (response == null || response.ResultCollection == null)
                {
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                    return;
                }
                // Success is judged on the TOT_INV_CON entry's own StatusCode, not on the overall
                // response status. If the entry is missing, the write counts as failed.
                if (response.ResultCollection.Contains("TOT_INV_CON"))
                {
                    if (StatusCode.IsError(response.ResultCollection["TOT_INV_CON"].StatusCode))
                    {
                        _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Start All Totalizers target value");
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }
                    Wizard.AddMethodPage("StartTotal_AllTotalizersStartedFlowPage");
                    // Next stays the offered action for the queued confirmation page.
                    Wizard.SetActionButtonState(MethodPageButtonState.Next);
                    callback();
                }
                else
                {
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                }
            });
        }

        #endregion overrides
    }
}
