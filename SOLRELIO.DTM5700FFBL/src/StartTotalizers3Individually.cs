/*
 * Writes the value 7 to the device item TOT_INV_CON when Next is pressed, then picks the following
 * wizard page from how the write went. Enter enables the widget and the Next button. In the
 * response handler, StartTotalizer_3_StartedFlowPage is queued only when TOT_INV_CON comes back
 * with a non-error status. A null response, a missing item or an error status queues
 * BadStatusAbortPage. Callback is called after the page is queued.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Implements StartIndividualTotalizer3 method usecase.
    /// </summary>
    internal class StartTotalizers3Individually : MethodPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"> Reference to ILogger </param>
        public StartTotalizers3Individually(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Enter function
        /// </summary>
        public override void Enter()
        {
            // Enter does nothing at all if Wizard or Controller is null.
            if (Wizard == null || Controller == null)
            {
                return;
            }

            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// Entry function for Totalizer 3 flow changes
        /// </summary>
        /// <param name="callback"> Callback function </param>
        public override void OnNext(LoadNextCallback callback)
        {
            // If either reference is missing, OnNext returns without writing anything and without
            // calling callback.
            if (Wizard == null || Controller == null)
            {
                return;
            }

            ItemValueCollection writeItems = new ItemValueCollection();
            // Only TOT_INV_CON is written. Its key is looked up in the response to get its status.
            writeItems.Add(new ItemValue("TOT_INV_CON", 7));
            Controller.WriteAsync(new OperationContext(), writeItems, writeResponse =>
            {
                // Both references are checked again inside the response handler; if either is
                // null, it returns without calling callback.
                if (Wizard == null || Controller == null)
                {
                    return;
                }

                // A null response or null result collection gives no item status to inspect, so
                // the flow aborts.
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                    return;
                }

                // Of the three outcomes here, only a present item with a non-error status reaches
                // the started page.
                if (writeResponse.ResultCollection.Contains("TOT_INV_CON"))
                {
                    if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode))
                    {
                        _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Start Totalizer 3 target value", LogType.FileOnly);
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                    }
                    else
                    {
                        // On success, the page is queued and the Next button state is set again
                        // before callback runs.
                        Wizard.AddMethodPage("StartTotalizer_3_StartedFlowPage");
                        Wizard.SetActionButtonState(MethodPageButtonState.Next);
                        callback();
                    }
                }
                else
                {
                    // If TOT_INV_CON is missing from the results, the flow aborts just as it does
                    // for an error status.
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                }
            });
        }
    }
}
