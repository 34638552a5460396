/*
 * Page that stops the totalizers when the user presses Next. Enter enables the widget and offers
 * Next. OnNext writes 2 to TOT_INV_CON with a default operation context and checks that item's
 * entry in the result collection. It then queues StopTotal_AllTotalizersStoppedFlowPage on success
 * or BadStatusAbortPage otherwise, and invokes the callback.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    internal class StopTotal_EnablePage : MethodPage
    {
        #region Constructor

        public StopTotal_EnablePage(ILogger logger)
            : base(logger)
        {
        }

        #endregion Constructor

        #region overrides

        /// <summary>
        /// With a null Wizard or Controller the widget is left disabled.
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
        /// Null Wizard or Controller ends the method, or the response callback, without calling
        /// callback.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Wizard == null || Controller == null)
            {
                return;
            }
            ItemValueCollection valueList = new ItemValueCollection();
            // The start-totalizer page writes 1 to the same item.
            valueList.Add(new ItemValue("TOT_INV_CON", 2));
            Controller.WriteAsync(new OperationContext(), valueList, (response) =>
            {
                if (Wizard == null || Controller == null)
                {
                    return;
                }
                // A null response or result collection routes to BadStatusAbortPage instead of
                // being ignored.
                if (response == null || response.ResultCollection == null)
                {
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                    return;
                }
                // The verdict comes from the TOT_INV_CON entry's StatusCode. A response without
                // that entry is treated as a failure.
                if (response.ResultCollection.Contains("TOT_INV_CON"))
                {
                    if (StatusCode.IsError(response.ResultCollection["TOT_INV_CON"].StatusCode))
                    {
                        _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Stop All Totalizers target value");
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }
                    // Reached only when the entry exists and its status is not an error.
                    Wizard.AddMethodPage("StopTotal_AllTotalizersStoppedFlowPage");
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
