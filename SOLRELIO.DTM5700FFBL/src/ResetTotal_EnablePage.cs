/*
 * Writes 3 to TOT_INV_CON and continues to ResetTotal_AllTotalizersFlowPage only when that item's
 * own write result is good. A missing response, a missing item result or an error status leads to
 * BadStatusAbortPage.
 */
using System;
using System.Linq;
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
    /// Writes the totalizer reset configuration before resetting the totals
    /// </summary>
    internal class ResetTotal_EnablePage : MethodPage
    {
        private ILogger logger;

        private ReadFeatures genMethods;

        // Public constructor
        public ResetTotal_EnablePage(ILogger logger) : base(logger)
        {
        }

        public override void Enter()
        {
            // Widgets and Next are enabled only when both the wizard and the controller exist;
            // otherwise the page is left as it is.
            if (Wizard == null || Controller == null)
            {
                return;
            }

            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// On-Next event handler. Call-back method which can load the next Callback
        /// </summary>
        /// <param name="callback">LoadNextCallback delegate object</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Wizard == null || Controller == null)
            {
                return;
            }

            // A single item is written with a default OperationContext, without the online mode
            // and high priority set by the other request pages.
            var itemValues = new ItemValueCollection();
            itemValues.Add(new ItemValue("TOT_INV_CON", 3));

            // Create an operation context with default settings for the write operation
            Controller.WriteAsync(new OperationContext(), itemValues, delegate (WriteResponse writeResponse)
            {
                if (Wizard == null || Controller == null)
                {
                    return;
                }

                // Unlike the reset and restore request pages, a null response still advances the
                // wizard, to BadStatusAbortPage.
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                    return;
                }

                // The status is checked per item. If the result collection has no entry for
                // TOT_INV_CON, the handler falls through and treats the write as failed.
                if (writeResponse.ResultCollection.Contains("TOT_INV_CON"))
                {
                    if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode))
                    {
                        _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Reset Process Totals target value", LogType.Application);
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }

                    // Next is re-enabled before advancing to the totalizer flow page.
                    Wizard.AddMethodPage("ResetTotal_AllTotalizersFlowPage");
                    Wizard.SetActionButtonState(MethodPageButtonState.Next);
                    callback();
                    return;
                }

                Wizard.AddMethodPage("BadStatusAbortPage");
                callback();
                return;
            });
        }
    }
}
