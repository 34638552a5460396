/*
 * A wizard page that enables its widget and Next on Enter. On Next it writes the value 42 to
 * TOT_INV_CON with Controller.WriteAsync. The write response picks the page added to the wizard.
 * ResetInventory_3_ResettedFlowPage is added when the item's status is not an error.
 * BadStatusAbortPage is added for a null response, a missing result collection, a missing item, or
 * an error status.
 */
using System;
using System.Linq;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Device;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Util;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.Delegates;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700FFBL
{
    internal class ResetInventory3Individually : MethodPage
    {
        #region Initialization
        /// <summary>
        /// Constructor
        /// </summary>
        public ResetInventory3Individually(ILogger logger) : base(logger) { }
        #endregion

        #region Overrides

        /// <summary>
        /// On enter the page, enable the widget and the Next button.
        /// </summary>
        public override void Enter()
        {
            // Without a Wizard nothing is enabled; otherwise the widget and the Next button become
            // active.
            if(Wizard == null)
            {
                // do nothing
                return;
            }

            // enable the widget
            Wizard.IsWidgetEnabled = true;

            // enable next
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// OnNext is implemented to perform the method
        /// </summary>
        /// <param name="callback">LoadNextCallback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Nothing is written unless Controller and Wizard are both present; in that case
            // callback is not called either.
            if(Controller == null || Wizard == null)
            {
                // do nothing
                return;
            }

            ItemValueCollection outputCollection = new ItemValueCollection();
            // Single-item write: TOT_INV_CON set to 42.
            outputCollection.Add(new ItemValue("TOT_INV_CON", 42));
            Controller.WriteAsync(new OperationContext(), outputCollection, delegate (WriteResponse writeResponse) 
            {
                // Controller is tested again when the response arrives; a null Controller is
                // grouped with a null response or a null ResultCollection, and each adds
                // BadStatusAbortPage.
                if(writeResponse == null || writeResponse.ResultCollection == null || Controller == null)
                {
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                    return;
                }

                // Contains guards the indexer, so a response lacking TOT_INV_CON falls through to
                // the abort branch.
                if (writeResponse.ResultCollection.Contains("TOT_INV_CON"))
                {
                    
                    // An error status on the written item is logged to file, and the flow aborts
                    // through BadStatusAbortPage.
                    if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode))
                    {
                        _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Reset Inventory 3 target value", LogType.FileOnly);
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }
                    else
                    {
                        // On success the resetted page is added and Next enabled before callback()
                        // runs.
                        Wizard.AddMethodPage("ResetInventory_3_ResettedFlowPage");
                        Wizard.SetActionButtonState(MethodPageButtonState.Next);
                        callback();
                    }
                }
                else
                {
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                }
                    
            });
        }
        #endregion
    }
}
