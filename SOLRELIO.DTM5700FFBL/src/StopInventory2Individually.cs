/*
 * A wizard page that enables its widget and Next on Enter. On Next it writes the value 27 to
 * TOT_INV_CON through Controller.WriteAsync, and the response decides the page added to the
 * wizard. StopInventory_2_StoppedFlowPage is added when the item's status is not an error.
 * BadStatusAbortPage is added for a null response, a missing result collection, a missing item, or
 * an error status. Wizard and Controller are checked before the write and again in the response
 * delegate.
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
    internal class StopInventory2Individually : MethodPage
    {
        #region Initialization
        /// <summary>
        /// Constructor
        /// </summary>
        public StopInventory2Individually(ILogger logger) : base(logger) { }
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
            // callback is not called.
            if(Controller == null || Wizard == null)
            {
                // do nothing
                return;
            }

            ItemValueCollection outputCollection = new ItemValueCollection();
            // Single-item write: TOT_INV_CON set to 27.
            outputCollection.Add(new ItemValue("TOT_INV_CON", 27));
            Controller.WriteAsync(new OperationContext(), outputCollection, delegate (WriteResponse writeResponse) 
            {
                // If Wizard or Controller is null when the response arrives, no page is added and
                // callback is not invoked.
                if(Wizard == null || Controller == null)
                {
                    // do nothing
                }
                else if(writeResponse == null || writeResponse.ResultCollection == null)
                {
                    // A null response or null ResultCollection adds BadStatusAbortPage before
                    // callback().
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                }
                else
                {
                    // Contains is tested first, so the indexer only reads a TOT_INV_CON result
                    // that exists.
                    if (writeResponse.ResultCollection.Contains("TOT_INV_CON"))
                    {
                        
                        // An error status on the written item is logged to file and aborts through
                        // BadStatusAbortPage.
                        if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode))
                        {
                            _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Stop Inventory 2 target value", LogType.FileOnly);
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback();
                            return;
                        }
                        else
                        {
                            // On success the stopped page is added and Next re-enabled before
                            // callback() runs.
                            Wizard.AddMethodPage("StopInventory_2_StoppedFlowPage");
                            Wizard.SetActionButtonState(MethodPageButtonState.Next);
                            callback();
                        }
                    }
                    else
                    {
                        // A response with no TOT_INV_CON entry is handled like a failed write.
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                    }
                    
                }
            });
        }
        #endregion
    }
}
