using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Controls;
using SOLRELIO.Device;

namespace SOLRELIO.DTM5700FFBL
{
    #region Stop Individual Totalizer 7

    /// <summary>
    /// FDIMethodImplementation Method Builder type
    /// </summary>
    internal class StopIndividualTotalizer7GetFlow : SOLRELIO.Controls.MethodPage
    {
        /// <summary>
        /// Method Constructor to expose the flow
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public StopIndividualTotalizer7GetFlow(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Verifies the required features and passes the name of the first
        /// page of the flow to the callback.
        /// </summary>
        /// <see cref="SOLRELIO.UI.GenericCallback"/>
        public override void GetFlow(SOLRELIO.UI.GenericCallback callback)
        {
            // Checks the write-lock feature before any write page is shown, so a locked device
            // goes to the lock page instead of failing on the write.
            ReadFeatures features = new ReadFeatures(Controller, _Log);
            List<string> requiredFeatures = new List<string>();
            requiredFeatures.Add("IsWriteLockEnabled");
            features.VerifyFeatureRead(delegate(bool resultCallback)
                {
                    // resultCallback is false when the feature read failed; the lock state is then
                    // unknown, so the flow goes to the bad-status page instead of guessing.
                    if (resultCallback)
                    {
                        // If the page is torn down before the read completes, no page name is
                        // passed back to the callback, so the wizard gets no first page.
                        if (Controller == null || Controller.Device == null)
                        {
                            return;
                        }
                        if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                        {
                            callback("WriteLockEnabledFlowPage");
                        }
                        else
                        {
                            callback("StopTotalizer_7_FlowPage");
                        }
                    }
                    else
                    {
                        _Log.Error("StopIndividualTotalizer7GetFlow:OnNext: Features not enabled.");
                        callback("BadStatusFeaturePage");
                    }
                }, requiredFeatures);
        }
    }
    /// <summary>
    /// FDIMethodImplementation Method Builder type
    /// </summary>
    internal class StopTotalizers7Individually : MethodPage
    {
        /// <summary>
        /// Method Constructor to expose the flow
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public StopTotalizers7Individually(ILogger logger)
            : base(logger)
        {

        }

        /// <summary>
        /// Enables the widgets and the Next button. Without this the user cannot start the write.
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
        /// This method is called when user clicks the Next button on wizard.
        /// All the corresponding business logic of a method should be written
        /// in this method.
        /// </summary>
        /// <see cref="SOLRELIO.UI.LoadNextCallback"/>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
            {
                return;
            }

            //Write Stop Totalizer 7 constant into the ACTUAL
            //parameter that is assigned to Totalizer 7
            ItemValueCollection valueCollection = new ItemValueCollection();
            // The stop request is this constant written into TOT_INV_CON. The reset page writes 39
            // into the same parameter, so the value alone decides whether the totalizer stops or
            // resets.
            valueCollection.Add(new ItemValue("TOT_INV_CON", 25));
            Controller.WriteAsync(new OperationContext(), valueCollection, (SOLRELIO.Client.WriteResponse writeResponse) =>
            {
                // The response arrives asynchronously; the wizard may be closed by then, and using
                // it would throw.
                if (Wizard == null || Controller == null)
                {
                    return;
                }
                // Work around for FF Mux Issue for unexpected exception if stack
                // is over workload.
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    // A missing response or result collection is handled as a failed write, so the
                    // user sees the abort page instead of a false success.
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                }
                else
                {
                    // Only a result entry for TOT_INV_CON counts as confirmation; a response that
                    // lacks it also leads to the abort page.
                    if (writeResponse.ResultCollection.Contains("TOT_INV_CON"))
                    {
                        if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode))
                        {
                            _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Stop Totalizer 7 target value");
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback();
                        }
                        else
                        {
                            // The success page is queued only after the device reports a status
                            // that is not an error for this item.
                            Wizard.AddMethodPage("StopTotalizer_7_StoppedFlowPage");
                            Wizard.SetActionButtonState(MethodPageButtonState.Next);
                            callback();
                        }
                    }
                    else
                    {
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                    }
                }
            });
        }/*End of OnNext*/
    }/*End of class StopTotalizers7Individually*/
    #endregion

    #region Reset Individual Totalizer 7

    /// <summary>
    /// FDIMethodImplementation Method Builder type
    /// </summary>
    internal class ResetTotalizer7GetFlow : SOLRELIO.Controls.MethodPage
    {
        /// <summary>
        /// Method Constructor to expose the flow
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public ResetTotalizer7GetFlow(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {

        }
        /// <summary>
        /// Same write-lock check as the stop flow, but a clear result leads to the reset page.
        /// </summary>
        public override void GetFlow(SOLRELIO.UI.GenericCallback callback)
        {
            ReadFeatures features = new ReadFeatures(Controller, _Log); 
            List<string> requiredFeatures = new List<string>(); 
            requiredFeatures.Add("IsWriteLockEnabled"); 

            features.VerifyFeatureRead(delegate(bool resultCallback)
            { 
                if (resultCallback)
                { 
                    if (Controller == null || Controller.Device == null)
                    {
                        return;
                    }
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        callback("ResetTotalizer_7_FlowPage");
                    }
                }
                else
                {
                    _Log.Error("ResetTotalizer7GetFlow:OnNext: Features not enabled.");
                    callback("BadStatusFeaturePage");
                } 
            }, requiredFeatures);
        }
    }

    /// <summary>
    /// FDIMethodImplementation Method Builder type
    /// </summary>
    internal class ResetTotalizer7Individually : SOLRELIO.Controls.MethodPage
    {
        /// <summary>
        /// Method Constructor to expose the flow
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public ResetTotalizer7Individually(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {

        }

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
        /// This method is called when user clicks the Next button on wizard.
        /// All the corresponding business logic of a method should be written
        /// in this method.
        /// </summary>
        /// <see cref="SOLRELIO.UI.LoadNextCallback"/>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
            {
                return;
            }

            /* Write Reset Totalizer 7 constant into the ACTUAL parameter that is assigned to Totalizer 7 */ 
            ItemValueCollection valueCollection = new ItemValueCollection(); 
            // The reset constant in the shared TOT_INV_CON parameter. The stop page writes 25
            // here.
            valueCollection.Add(new ItemValue("TOT_INV_CON", 39)); 
            Controller.WriteAsync(new OperationContext(), valueCollection, (SOLRELIO.Client.WriteResponse writeResponse) => 
            { 
                if (Wizard == null || Controller == null)
                {
                    return;
                } 
                 // Work around for FF Mux Issue for unexpected exception if stack is over workload. 
                    if (writeResponse == null || writeResponse.ResultCollection == null) 
                    { 
                        Wizard.AddMethodPage("BadStatusAbortPage"); 
                        callback(); 
                    } 
                    else 
                    { 
                        // A write without a result for TOT_INV_CON counts as failed, the same as
                        // an error status.
                        if (writeResponse.ResultCollection.Contains("TOT_INV_CON")) 
                        { 
                            if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode)) 
                            { 
                                _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Reset Totalizer 7 target value"); 
                                Wizard.AddMethodPage("BadStatusAbortPage"); 
                                callback(); 
                            } 
                            else 
                            { 
                                // The confirmation page is added only when the item status is not
                                // an error.
                                Wizard.AddMethodPage("ResetTotalizer_7_ResettedFlowPage"); 
                                Wizard.SetActionButtonState(MethodPageButtonState.Next); 
                                callback(); 
                            } 
                        } 
                        else 
                        { 
                            Wizard.AddMethodPage("BadStatusAbortPage"); 
                            callback(); 
                        } 
                }
            });
        }/*End of OnNext*/
    }/*End of class ResetTotalizer7Individually*/

    #endregion
}
