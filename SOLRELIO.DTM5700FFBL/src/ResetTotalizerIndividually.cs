/*
 * Wizard method pages that each send one command to a device's TOT_INV_CON item, arranged in pairs
 * per operation and totalizer number. In each pair, a GetFlow page first reads the
 * IsWriteLockEnabled feature through ReadFeatures and names the flow to follow: the write-lock
 * flow when the feature is on, the operation's own flow when it is off, or BadStatusFeaturePage
 * when the read fails. The paired Individually page enables the widget and the Next button on
 * entry, and pressing Next writes one fixed integer to TOT_INV_CON through Controller.WriteAsync.
 * When the write response arrives, the page adds either an operation-specific result page or
 * BadStatusAbortPage to the Wizard, and only then calls the load-next callback. Pages share no
 * state beyond the inherited Controller, Wizard and _Log members, and the pairs differ only in the
 * value written, the page names and the log texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Delegates;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Chooses the flow for the totalizer 4 stop operation, depending on whether the device reports
    /// write lock as enabled.
    /// </summary>
    class StopIndividualTotalizer4GetFlow : MethodPage
    {
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public StopIndividualTotalizer4GetFlow(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Reads the IsWriteLockEnabled feature asynchronously and passes at most one flow name to
        /// callback. It passes WriteLockEnabledFlowPage when the feature is on,
        /// StopTotalizer_4_FlowPage when it is off, and BadStatusFeaturePage when the read reports
        /// failure. If Controller or its Device is null by the time the read completes, callback is
        /// never invoked and no flow is chosen.
        /// </summary>
        public override void GetFlow(GenericCallback callback)
        {
            // A new ReadFeatures is built on each call from the current Controller and log, so
            // every visit to this page reads the feature again rather than reusing an earlier
            // result.
            ReadFeatures readFeatuesObject = new ReadFeatures(Controller, _Log);
            List<string> featureList = new List<string>();
            // Only the write-lock flag is requested. IsFeatureEnabled below checks the same name,
            // so the two strings must stay identical.
            featureList.Add("IsWriteLockEnabled");
            // The anonymous delegate runs when the feature read finishes, which may be after
            // GetFlow has returned. Its decision reaches the wizard only through callback.
            readFeatuesObject.VerifyFeatureRead(delegate(bool resultCallback)
            {
                // true here means the feature read succeeded, not that write lock is on; the lock
                // state is tested separately below.
                if (resultCallback)
                {
                    // Controller is checked again inside the delegate because it is read later,
                    // when the response arrives; on null the method ends without calling callback.
                    if (Controller == null || Controller.Device == null)
                    {
                        return;
                    }

                    // Example: the read succeeds and the device reports the flag enabled, so the
                    // wizard goes to WriteLockEnabledFlowPage instead of the stop flow.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        // Write lock is off, so the wizard continues into the totalizer 4 stop
                        // flow, whose Individually page performs the write.
                        callback("StopTotalizer_4_FlowPage");
                    }
                }
                else
                {
                    // A failed feature read is logged to console and file before the wizard is
                    // routed away.
                    _Log.Error("StopIndividualTotalizer4GetFlow:OnNext: Features not enabled.", LogType.ConsoleFile);
                    // BadStatusFeaturePage is chosen for any failed read, without looking at the
                    // lock state.
                    callback("BadStatusFeaturePage");
                }
            }, featureList);
        }
    }// end of class

    /// <summary>
    /// Sends the totalizer 4 stop write when the user presses Next, then adds the page to show next
    /// based on the write outcome.
    /// </summary>
    class StopTotalizers4Individually : MethodPage
    {
        /// <summary>
        ///     constructor
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public StopTotalizers4Individually(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Prepares the page on entry by enabling the widget and setting the action button to Next,
        /// so the user can trigger OnNext.
        /// </summary>
        public override void Enter()
        {
            // Without a wizard or controller the page is left as it is and the button state is not
            // set.
            if (Wizard == null || Controller == null)
            {
                return;
            }

            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// Writes 22 to TOT_INV_CON. When the response arrives, it adds exactly one page to the
        /// wizard and calls callback. A null response or result collection, a missing key, or an
        /// error status all lead to BadStatusAbortPage. A non-error status leads to
        /// StopTotalizer_4_StoppedFlowPage.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Returning here skips callback entirely, so the wizard is not told to load a next
            // page.
            if (Controller == null || Wizard == null)
            {
                return;
            }

            // The collection carries a single item, and the response is later looked up by the
            // same TOT_INV_CON key.
            ItemValueCollection itemValuescollection = new ItemValueCollection();
            itemValuescollection.Add(new ItemValue("TOT_INV_CON", 22));

            // A new OperationContext is passed for each write, and the result is handled only
            // inside the delegate below.
            Controller.WriteAsync(new OperationContext(), itemValuescollection,
                delegate(WriteResponse writeResponse)
                {
                    // Checked again because the page may have lost its wizard or controller while
                    // the write was pending. In that case no page is added and callback is not
                    // called.
                    if (Wizard == null || Controller == null)
                    {
                        return;
                    }

                    // A missing response or result collection is handled the same way as a failed
                    // write.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        // The abort page is added before callback runs, so it is already queued
                        // when the wizard loads the next page.
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }

                    // The response must hold an entry for the written key; without one the outcome
                    // is unknown and is treated as an abort.
                    if (writeResponse.ResultCollection.Contains("TOT_INV_CON"))
                    {
                        // StatusCode.IsError alone decides the outcome. Any status it does not
                        // flag counts as success.
                        if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode))
                        {
                            // Only this error-status branch logs. The null-response and
                            // missing-key aborts go to the abort page without a log entry.
                            _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Stop Totalizer 4 target value", LogType.ConsoleFile);
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback();
                            return;
                        }
                        else
                        {
                            // On success the confirmation page for the stopped totalizer is
                            // queued.
                            Wizard.AddMethodPage("StopTotalizer_4_StoppedFlowPage");
                            // The Next button is set again so the user can move on to the queued
                            // page. The abort branches leave the button as it was.
                            Wizard.SetActionButtonState(MethodPageButtonState.Next);
                            callback();
                            return;
                        }
                    }
                    else
                    {
                        // Key absent from the result collection; this also ends in the abort page,
                        // without logging.
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }
                }
              );
        }
    }

    #region ResetTotalizer_4

    /// <summary>
    /// Chooses the flow for the totalizer 4 reset operation from the write-lock feature, following
    /// the same decision as the stop variant above.
    /// </summary>
    class ResetTotalizer4GetFlow : MethodPage
    {
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public ResetTotalizer4GetFlow(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Calls callback with WriteLockEnabledFlowPage, ResetTotalizer_4_FlowPage or
        /// BadStatusFeaturePage, depending on the read result and the IsWriteLockEnabled flag. It
        /// never calls callback if Controller or Device is null when the read completes.
        /// </summary>
        public override void GetFlow(GenericCallback callback)
        {
            // A fresh reader is built on each call, so the lock state reflects the device at the
            // moment this page asks.
            ReadFeatures readFeatuesObject = new ReadFeatures(Controller, _Log);
            List<string> featureList = new List<string>();
            // The name added here must match the one passed to IsFeatureEnabled below.
            featureList.Add("IsWriteLockEnabled");
            // The decision is made in this delegate, after the asynchronous feature read, not
            // during GetFlow itself.
            readFeatuesObject.VerifyFeatureRead(delegate(bool resultCallback)
            {
                // Distinguishes a successful read from a failed one; the flag's value is inspected
                // only on success.
                if (resultCallback)
                {
                    // On null the delegate returns and the wizard receives no flow name from this
                    // page.
                    if (Controller == null || Controller.Device == null)
                    {
                        return;
                    }

                    // Write lock enabled takes priority: the reset flow is not entered while it is
                    // on.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        // Lock off: the wizard proceeds to the totalizer 4 reset flow.
                        callback("ResetTotalizer_4_FlowPage");
                    }
                }
                else
                {
                    // Logged only on read failure, to console and file.
                    _Log.Error("ResetTotalizer4GetFlow:OnNext: Features not enabled.", LogType.ConsoleFile);
                    // Any read failure routes to the same feature-error page used by the other
                    // GetFlow pages in this file.
                    callback("BadStatusFeaturePage");
                }
            }, featureList);
        }
    }// end of class

    /// <summary>
    /// Sends the totalizer 4 reset write on Next and queues a success or abort page from the
    /// response.
    /// </summary>
    class ResetTotalizer4Individually : MethodPage
    {
        /// <summary>
        ///     constructor
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public ResetTotalizer4Individually(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Enables the widget and the Next button so OnNext can be triggered; does nothing if
        /// Wizard or Controller is null.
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
        /// Writes 36 to TOT_INV_CON. Example: if the response holds TOT_INV_CON with a non-error
        /// status, ResetTotalizer_4_ResettedFlowPage is added, Next is set and callback runs. Any
        /// other outcome adds BadStatusAbortPage and then calls callback.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Returning early leaves the wizard waiting, because callback is not called.
            if (Controller == null || Wizard == null)
            {
                return;
            }

            // One item only; its key is the same one checked in the response below.
            ItemValueCollection itemValuescollection = new ItemValueCollection();
            itemValuescollection.Add(new ItemValue("TOT_INV_CON", 36));

            // The write is asynchronous, so the code after this call does not depend on its
            // result; all handling is in the delegate.
            Controller.WriteAsync(new OperationContext(), itemValuescollection,
                delegate(WriteResponse writeResponse)
                {
                    // The response can arrive after the page has been torn down. Then nothing is
                    // added and callback is skipped.
                    if (Wizard == null || Controller == null)
                    {
                        return;
                    }

                    // No response or no result collection is treated as a failure and ends in the
                    // abort page.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }

                    // The result is read by key, so a response lacking TOT_INV_CON cannot be
                    // judged and is aborted.
                    if (writeResponse.ResultCollection.Contains("TOT_INV_CON"))
                    {
                        // A status flagged as an error by StatusCode.IsError means the device
                        // rejected or failed the write.
                        if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode))
                        {
                            // The error status is logged to console and file before aborting.
                            _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Reset Totalizer 4 target value", LogType.ConsoleFile);
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback();
                            return;
                        }
                        else
                        {
                            // The reset-confirmation page is queued only on a non-error status.
                            Wizard.AddMethodPage("ResetTotalizer_4_ResettedFlowPage");
                            // Restores the Next action so the user can advance to the confirmation
                            // page.
                            Wizard.SetActionButtonState(MethodPageButtonState.Next);
                            callback();
                            return;
                        }
                    }
                    else
                    {
                        // Key missing: abort without logging, as in the null-response branch.
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }
                }
              );
        }
    }

    #endregion
    #region Totalizer_5

    /// <summary>
    /// Chooses the flow for starting totalizer 5, sending the wizard to the write-lock page when
    /// the lock flag is on.
    /// </summary>
    class StartIndividualTotalizer5GetFlow : MethodPage
    {
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public StartIndividualTotalizer5GetFlow(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Asynchronously reads IsWriteLockEnabled. On a successful read it passes
        /// WriteLockEnabledFlowPage or StartTotalizer_5_FlowPage to callback, and on a failed read
        /// it passes BadStatusFeaturePage. A null Controller or Device at completion ends the
        /// method with no callback.
        /// </summary>
        public override void GetFlow(GenericCallback callback)
        {
            // Each call creates its own reader, so no earlier read result is reused.
            ReadFeatures readFeatuesObject = new ReadFeatures(Controller, _Log);
            List<string> featureList = new List<string>();
            // The same feature name is checked with IsFeatureEnabled below and must match.
            featureList.Add("IsWriteLockEnabled");
            // Runs once the read completes; the wizard learns the chosen flow only through
            // callback.
            readFeatuesObject.VerifyFeatureRead(delegate(bool resultCallback)
            {
                // The success flag of the read, separate from the lock state tested below.
                if (resultCallback)
                {
                    // Guards the delegate against a controller or device that went away during the
                    // read.
                    if (Controller == null || Controller.Device == null)
                    {
                        return;
                    }

                    // When write lock is on, the start flow is bypassed.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        // Lock off: continue into the totalizer 5 start flow.
                        callback("StartTotalizer_5_FlowPage");
                    }
                }
                else
                {
                    // Only the failed-read case is logged.
                    _Log.Error("StartIndividualTotalizer5GetFlow:OnNext: Features not enabled.", LogType.ConsoleFile);
                    // A failed read goes to the feature-error page regardless of the lock flag.
                    callback("BadStatusFeaturePage");
                }
            }, featureList);
        }

    }// end of class

    /// <summary>
    /// Sends the totalizer 5 start write on Next and queues a result page from the response.
    /// </summary>
    class StartTotalizers5Individually : MethodPage
    {
        /// <summary>
        ///     constructor
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public StartTotalizers5Individually(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// On entry enables the widget and the Next button; both are skipped if Wizard or
        /// Controller is null.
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
        /// Writes 9 to TOT_INV_CON. A non-error status for that key adds
        /// StartTotalizer_5_StartedFlowPage and sets Next; a null response or collection, a missing
        /// key, or an error status adds BadStatusAbortPage. In each case callback is called after
        /// the page is added.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Unlike the response guard, this check runs before any write is sent; on null nothing
            // is written and callback is not called.
            if (Wizard == null || Controller == null)
            {
                return;
            }

            // The collection holds one item, matched by key in the response.
            ItemValueCollection itemValuescollection = new ItemValueCollection();

            // Enum 9: Start Totalizer 5
            itemValuescollection.Add(new ItemValue("TOT_INV_CON", 9));

            // The response is processed only inside this delegate, possibly after OnNext has
            // returned.
            Controller.WriteAsync(new OperationContext(), itemValuescollection,
                delegate(WriteResponse writeResponse)
                {
                    // Rechecked when the response arrives, because the page may no longer be
                    // attached; then the result is dropped and callback is skipped.
                    if (Wizard == null || Controller == null)
                    {
                        return;
                    }

                    // Missing response data counts as a failed write.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        // Added before callback so the wizard finds the abort page when it loads
                        // the next one.
                        Wizard.AddMethodPage("BadStatusAbortPage");

                        callback();
                        return;
                    }

                    // Without an entry for the written key the outcome cannot be judged, so that
                    // case is aborted too.
                    if (writeResponse.ResultCollection.Contains("TOT_INV_CON"))
                    {
                        // StatusCode.IsError is the only success test; any other status is
                        // accepted.
                        if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode))
                        {
                            // Error statuses are logged to console and file; the other abort
                            // branches do not log.
                            _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Start Totalizer 5 target value", LogType.ConsoleFile);
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback();
                            return;
                        }
                        else
                        {
                            // Success queues the page confirming that totalizer 5 started.
                            Wizard.AddMethodPage("StartTotalizer_5_StartedFlowPage");
                            // Next is set again so the user can continue to that page.
                            Wizard.SetActionButtonState(MethodPageButtonState.Next);
                            callback();
                            return;
                        }
                    }
                    else
                    {
                        // Key absent: abort without a log entry.
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }
                }
              );
        }
    }

    /// <summary>
    /// Chooses the flow for stopping totalizer 5, using the same write-lock decision as the other
    /// GetFlow pages.
    /// </summary>
    class StopIndividualTotalizer5GetFlow : MethodPage
    {
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public StopIndividualTotalizer5GetFlow(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Passes WriteLockEnabledFlowPage, StopTotalizer_5_FlowPage or BadStatusFeaturePage to
        /// callback once the feature read completes. No name is passed if Controller or Device is
        /// null at that point.
        /// </summary>
        public override void GetFlow(GenericCallback callback)
        {
            // A new reader is built on each call from the current Controller.
            ReadFeatures readFeatuesObject = new ReadFeatures(Controller, _Log);
            List<string> featureList = new List<string>();
            // This name must match the one checked by IsFeatureEnabled below.
            featureList.Add("IsWriteLockEnabled");
            // The branch logic runs in this delegate after the read.
            readFeatuesObject.VerifyFeatureRead(delegate(bool resultCallback)
            {
                // true only reports that the read worked; the lock flag is examined next.
                if (resultCallback)
                {
                    // On null, the delegate exits without choosing a flow.
                    if (Controller == null || Controller.Device == null)
                    {
                        return;
                    }

                    // An enabled lock sends the wizard to the lock page instead of the stop flow.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        // Lock off: enter the totalizer 5 stop flow.
                        callback("StopTotalizer_5_FlowPage");
                    }
                }
                else
                {
                    // Read failure is logged to console and file.
                    _Log.Error("StopIndividualTotalizer5GetFlow:OnNext: Features not enabled.", LogType.ConsoleFile);
                    // A failed read always leads to the feature-error page in this method.
                    callback("BadStatusFeaturePage");
                }
            }, featureList);
        }
    }// end of class

    /// <summary>
    /// Sends the totalizer 5 stop write on Next and queues the page for the outcome.
    /// </summary>
    class StopTotalizers5Individually : MethodPage
    {
        /// <summary>
        ///     constructor
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public StopTotalizers5Individually(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Enables the widget and the Next button on entry when Wizard and Controller are present.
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
        /// Writes 23 to TOT_INV_CON. Example: a response whose TOT_INV_CON status IsError flags
        /// adds BadStatusAbortPage after logging; a non-error status adds
        /// StopTotalizer_5_StoppedFlowPage and sets Next. callback follows the added page on every
        /// path that reaches the response checks.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // An early return here sends no write and does not call callback.
            if (Controller == null || Wizard == null)
            {
                return;
            }

            // A single-item write; the response is inspected under the same key.
            ItemValueCollection itemValuescollection = new ItemValueCollection();
            itemValuescollection.Add(new ItemValue("TOT_INV_CON", 23));

            // The result is handled asynchronously in the delegate below.
            Controller.WriteAsync(new OperationContext(), itemValuescollection,
                delegate(WriteResponse writeResponse)
                {
                    // If the page has been detached by the time the response arrives, the result
                    // is ignored and callback is skipped.
                    if (Wizard == null || Controller == null)
                    {
                        return;
                    }

                    // A null response or result collection is handled as a failure.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        // The page is queued first and callback follows, so the wizard advances to
                        // the abort page.
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }

                    // A result collection without the written key is aborted as an unknown
                    // outcome.
                    if (writeResponse.ResultCollection.Contains("TOT_INV_CON"))
                    {
                        // Only statuses flagged by StatusCode.IsError count as failure.
                        if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode))
                        {
                            // Logs the failed write to console and file.
                            _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Stop Totalizer 5 target value", LogType.ConsoleFile);
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback();
                            return;
                        }
                        else
                        {
                            // Success queues the confirmation page for the stopped totalizer 5.
                            Wizard.AddMethodPage("StopTotalizer_5_StoppedFlowPage");
                            // Re-enables the Next action for the queued page.
                            Wizard.SetActionButtonState(MethodPageButtonState.Next);
                            callback();
                            return;
                        }
                    }
                    else
                    {
                        // Missing key ends in the abort page without logging.
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }
                }
              );
        }
    }

    #region ResetTotalizer_5

    /// <summary>
    /// Chooses the flow for resetting totalizer 5 from the write-lock feature.
    /// </summary>
    class ResetTotalizer5GetFlow : MethodPage
    {
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public ResetTotalizer5GetFlow(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// On a successful read, passes WriteLockEnabledFlowPage or ResetTotalizer_5_FlowPage to
        /// callback according to the lock flag. A failed read passes BadStatusFeaturePage. A null
        /// Controller or Device at completion produces no callback.
        /// </summary>
        public override void GetFlow(GenericCallback callback)
        {
            // Each call reads the feature fresh through a new reader.
            ReadFeatures readFeatuesObject = new ReadFeatures(Controller, _Log);
            List<string> featureList = new List<string>();
            // The requested name must stay in step with the IsFeatureEnabled check.
            featureList.Add("IsWriteLockEnabled");
            // Decision logic runs in this delegate after the asynchronous read.
            readFeatuesObject.VerifyFeatureRead(delegate(bool resultCallback)
            {
                // Read success flag, not the lock state.
                if (resultCallback)
                {
                    // Ends silently if the controller or device is gone when the read completes.
                    if (Controller == null || Controller.Device == null)
                    {
                        return;
                    }

                    // An enabled lock diverts the wizard away from the reset flow.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        // Lock off: proceed to the totalizer 5 reset flow.
                        callback("ResetTotalizer_5_FlowPage");
                    }
                }
                else
                {
                    // Logged only when the feature read fails.
                    _Log.Error("ResetTotalizer5GetFlow:OnNext: Features not enabled.", LogType.ConsoleFile);
                    // Any read failure goes to the feature-error page.
                    callback("BadStatusFeaturePage");
                }
            }, featureList);
        }
    }// end of class

    /// <summary>
    /// Sends the totalizer 5 reset write on Next and queues the result page.
    /// </summary>
    class ResetTotalizer5Individually : MethodPage
    {
        /// <summary>
        ///     constructor
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public ResetTotalizer5Individually(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Enables the widget and the Next button on entry; skipped without Wizard or Controller.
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
        /// Writes 37 to TOT_INV_CON and, on a non-error status for that key, queues
        /// ResetTotalizer_5_ResettedFlowPage and sets Next. Every other outcome queues
        /// BadStatusAbortPage. callback runs after the page is added on each handled path.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Nothing is written and callback is not called when either member is null.
            if (Controller == null || Wizard == null)
            {
                return;
            }

            // One item, looked up by the same key in the response.
            ItemValueCollection itemValuescollection = new ItemValueCollection();

            // Enum 37: Reset totalizer 5
            itemValuescollection.Add(new ItemValue("TOT_INV_CON", 37));

            // The outcome is known only inside the delegate, after the asynchronous write.
            Controller.WriteAsync(new OperationContext(), itemValuescollection,
                delegate(WriteResponse writeResponse)
                {
                    // A detached page drops the response and leaves the wizard where it is.
                    if (Wizard == null || Controller == null)
                    {
                        return;
                    }

                    // Absent response data is treated as a failure.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        // The abort page is queued before callback so the wizard can load it.
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }

                    // A result lacking the written key is aborted.
                    if (writeResponse.ResultCollection.Contains("TOT_INV_CON"))
                    {
                        // StatusCode.IsError is the sole failure test.
                        if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode))
                        {
                            // Logs the error status to console and file before aborting.
                            _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Reset Totalizer 5 target value", LogType.ConsoleFile);
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback();
                            return;
                        }
                        else
                        {
                            // Success queues the reset-confirmation page for totalizer 5.
                            Wizard.AddMethodPage("ResetTotalizer_5_ResettedFlowPage");
                            // Sets Next again so the user can proceed.
                            Wizard.SetActionButtonState(MethodPageButtonState.Next);
                            callback();
                            return;
                        }
                    }
                    else
                    {
                        // Key absent: abort with no log entry.
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }
                }
              );
        }
    }

    #endregion

    #endregion

    #region Totalizer_6

    /// <summary>
    /// Chooses the flow for starting totalizer 6 based on the write-lock feature.
    /// </summary>
    class StartIndividualTotalizer6GetFlow : MethodPage
    {
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public StartIndividualTotalizer6GetFlow(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Passes WriteLockEnabledFlowPage, StartTotalizer_6_FlowPage or BadStatusFeaturePage to
        /// callback after the feature read. Nothing is passed if Controller or Device is null when
        /// the read completes.
        /// </summary>
        public override void GetFlow(GenericCallback callback)
        {
            // A new reader per call, so the current device state is read each time.
            ReadFeatures readFeatuesObject = new ReadFeatures(Controller, _Log);
            List<string> featureList = new List<string>();
            // This name must match the one passed to IsFeatureEnabled.
            featureList.Add("IsWriteLockEnabled");
            // The wizard receives the chosen flow only through callback inside this delegate.
            readFeatuesObject.VerifyFeatureRead(delegate(bool resultCallback)
            {
                // Read success, checked before the lock flag.
                if (resultCallback)
                {
                    // Guards against a controller or device lost during the read; no flow is
                    // chosen in that case.
                    if (Controller == null || Controller.Device == null)
                    {
                        return;
                    }

                    // An enabled lock routes the wizard to the lock page.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        // Lock off: enter the totalizer 6 start flow.
                        callback("StartTotalizer_6_FlowPage");
                    }
                }
                else
                {
                    // Failed reads are logged to console and file.
                    _Log.Error("StartIndividualTotalizer6GetFlow:OnNext: Features not enabled.", LogType.ConsoleFile);
                    // Read failure leads to the feature-error page.
                    callback("BadStatusFeaturePage");
                }
            }, featureList);
        }
    }// end of class

    /// <summary>
    /// Sends the totalizer 6 start write on Next and queues the outcome page.
    /// </summary>
    class StartTotalizers6Individually : MethodPage
    {
        /// <summary>
        ///     constructor
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public StartTotalizers6Individually(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Enables the widget and the Next button on entry when Wizard and Controller exist.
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
        /// Writes 10 to TOT_INV_CON. A non-error status for that key queues
        /// StartTotalizer_6_StartedFlowPage and sets Next; otherwise BadStatusAbortPage is queued.
        /// callback is called after the page is added.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // A missing wizard or controller stops the write and skips callback.
            if (Wizard == null || Controller == null)
            {
                return;
            }

            // A single-item collection keyed by TOT_INV_CON.
            ItemValueCollection itemValuescollection = new ItemValueCollection();

            // Enum 10: Start totalizer 6
            itemValuescollection.Add(new ItemValue("TOT_INV_CON", 10));

            // The result is handled only in the delegate, once the write completes.
            Controller.WriteAsync(new OperationContext(), itemValuescollection,
                delegate(WriteResponse writeResponse)
                {
                    // Response arriving after detachment is ignored, and callback is skipped.
                    if (Wizard == null || Controller == null)
                    {
                        return;
                    }

                    // Null response or collection is treated as a failure.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        // Queued before callback so the wizard moves to the abort page.
                        Wizard.AddMethodPage("BadStatusAbortPage");

                        callback();
                        return;
                    }

                    // Without the written key in the results, the write is aborted.
                    if (writeResponse.ResultCollection.Contains("TOT_INV_CON"))
                    {
                        // Failure is decided only by StatusCode.IsError.
                        if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode))
                        {
                            // The error status is logged to console and file.
                            _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Start Totalizer 6 target value", LogType.ConsoleFile);
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback();
                            return;
                        }
                        else
                        {
                            // Success queues the page confirming that totalizer 6 started.
                            Wizard.AddMethodPage("StartTotalizer_6_StartedFlowPage");
                            // Next is set again for the queued page.
                            Wizard.SetActionButtonState(MethodPageButtonState.Next);
                            callback();
                            return;
                        }
                    }
                    else
                    {
                        // Missing key: abort without logging.
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }
                }
              );
        }
    }

    /// <summary>
    /// Chooses the flow for stopping totalizer 6 from the write-lock feature.
    /// </summary>
    class StopIndividualTotalizer6GetFlow : MethodPage
    {
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public StopIndividualTotalizer6GetFlow(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// After the feature read, passes WriteLockEnabledFlowPage, StopTotalizer_6_FlowPage or
        /// BadStatusFeaturePage to callback. A null Controller or Device at completion means no
        /// callback.
        /// </summary>
        public override void GetFlow(GenericCallback callback)
        {
            // Each call builds its own reader.
            ReadFeatures readFeatuesObject = new ReadFeatures(Controller, _Log);
            List<string> featureList = new List<string>();
            // This name must match the later IsFeatureEnabled check.
            featureList.Add("IsWriteLockEnabled");
            // The branch runs once the asynchronous read has completed.
            readFeatuesObject.VerifyFeatureRead(delegate(bool resultCallback)
            {
                // Success of the read itself, not the lock state.
                if (resultCallback)
                {
                    // Exits without a flow name if the controller or device is gone.
                    if (Controller == null || Controller.Device == null)
                    {
                        return;
                    }

                    // An enabled lock bypasses the stop flow.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        // Lock off: proceed to the totalizer 6 stop flow.
                        callback("StopTotalizer_6_FlowPage");
                    }
                }
                else
                {
                    // Logs the failed read to console and file.
                    _Log.Error("StopIndividualTotalizer6GetFlow:OnNext: Features not enabled.", LogType.ConsoleFile);
                    // Read failure goes to the feature-error page.
                    callback("BadStatusFeaturePage");
                }
            }, featureList);
        }
    }// end of class

    /// <summary>
    /// Sends the totalizer 6 stop write on Next and queues the outcome page.
    /// </summary>
    class StopTotalizers6Individually : MethodPage
    {
        /// <summary>
        ///     constructor
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public StopTotalizers6Individually(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Enables the widget and the Next button on entry when both members are present.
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
        /// Writes 24 to TOT_INV_CON. A non-error status queues StopTotalizer_6_StoppedFlowPage and
        /// sets Next; a null response, missing key or error status queues BadStatusAbortPage.
        /// callback follows the added page.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Returns before writing, without calling callback.
            if (Controller == null || Wizard == null)
            {
                return;
            }

            // One item, matched by key in the response.
            ItemValueCollection itemValuescollection = new ItemValueCollection();
            itemValuescollection.Add(new ItemValue("TOT_INV_CON", 24));

            // The result is processed in the delegate after the asynchronous write.
            Controller.WriteAsync(new OperationContext(), itemValuescollection,
                delegate(WriteResponse writeResponse)
                {
                    // A detached page ignores the response and does not call callback.
                    if (Wizard == null || Controller == null)
                    {
                        return;
                    }

                    // Missing response data counts as failure.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        // Queued first so the wizard loads the abort page when callback runs.
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }

                    // Results without the written key are aborted.
                    if (writeResponse.ResultCollection.Contains("TOT_INV_CON"))
                    {
                        // Only StatusCode.IsError marks failure.
                        if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode))
                        {
                            // Logs the error status to console and file.
                            _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Stop Totalizer 6 target value", LogType.ConsoleFile);
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback();
                            return;
                        }
                        else
                        {
                            // Success queues the confirmation page for the stopped totalizer 6.
                            Wizard.AddMethodPage("StopTotalizer_6_StoppedFlowPage");
                            // Re-enables Next for the queued page.
                            Wizard.SetActionButtonState(MethodPageButtonState.Next);
                            callback();
                            return;
                        }
                    }
                    else
                    {
                        // Key absent: abort, no log.
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }
                }
              );
        }
    }

    #region Reset_Totalizer_6

    /// <summary>
    /// Chooses the flow for resetting totalizer 6 from the write-lock feature.
    /// </summary>
    class ResetTotalizer6GetFlow : MethodPage
    {
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public ResetTotalizer6GetFlow(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Passes WriteLockEnabledFlowPage, ResetTotalizer_6_FlowPage or BadStatusFeaturePage to
        /// callback after the read; no callback if Controller or Device is null at completion.
        /// </summary>
        public override void GetFlow(GenericCallback callback)
        {
            // A fresh reader on each call.
            ReadFeatures readFeatuesObject = new ReadFeatures(Controller, _Log);
            List<string> featureList = new List<string>();
            // Must match the name checked by IsFeatureEnabled.
            featureList.Add("IsWriteLockEnabled");
            // The decision is made here after the read completes.
            readFeatuesObject.VerifyFeatureRead(delegate(bool resultCallback)
            {
                // Read success flag; the lock flag is tested after it.
                if (resultCallback)
                {
                    // No flow is chosen if the controller or device is missing.
                    if (Controller == null || Controller.Device == null)
                    {
                        return;
                    }

                    // An enabled lock keeps the wizard out of the reset flow.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        // Lock off: enter the totalizer 6 reset flow.
                        callback("ResetTotalizer_6_FlowPage");
                    }
                }
                else
                {
                    // Logged only on read failure.
                    _Log.Error("ResetTotalizer6GetFlow:OnNext: Features not enabled.", LogType.ConsoleFile);
                    // Any failed read goes to the feature-error page.
                    callback("BadStatusFeaturePage");
                }
            }, featureList);
        }
    }// end of class

    /// <summary>
    /// Sends the totalizer 6 reset write on Next and queues the outcome page.
    /// </summary>
    class ResetTotalizer6Individually : MethodPage
    {
        /// <summary>
        ///     constructor
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public ResetTotalizer6Individually(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Enables the widget and the Next button on entry; skipped without Wizard or Controller.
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
        /// Writes 38 to TOT_INV_CON. A non-error status for that key queues
        /// ResetTotalizer_6_ResettedFlowPage and sets Next. Every other handled outcome queues
        /// BadStatusAbortPage, followed by callback.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Returns before writing, leaving callback uncalled.
            if (Controller == null || Wizard == null)
            {
                return;
            }

            // Single item, checked by the same key in the response.
            ItemValueCollection itemValuescollection = new ItemValueCollection();

            // Enum 38: Reset Totalizer 6
            itemValuescollection.Add(new ItemValue("TOT_INV_CON", 38));

            // The write result is handled only inside the delegate.
            Controller.WriteAsync(new OperationContext(), itemValuescollection,
                delegate(WriteResponse writeResponse)
                {
                    // A response for a detached page is dropped without calling callback.
                    if (Wizard == null || Controller == null)
                    {
                        return;
                    }

                    // Null response or collection is treated as a failed write.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        // Queued before callback so the abort page is next.
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }

                    // Results missing the written key are aborted.
                    if (writeResponse.ResultCollection.Contains("TOT_INV_CON"))
                    {
                        // StatusCode.IsError alone decides failure.
                        if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode))
                        {
                            // Logs the error status to console and file.
                            _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Reset Totalizer 6 target value", LogType.ConsoleFile);
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback();
                            return;
                        }
                        else
                        {
                            // Success queues the reset-confirmation page for totalizer 6.
                            Wizard.AddMethodPage("ResetTotalizer_6_ResettedFlowPage");
                            // Sets Next again so the user can continue.
                            Wizard.SetActionButtonState(MethodPageButtonState.Next);
                            callback();
                            return;
                        }
                    }
                    else
                    {
                        // Key absent: abort without a log entry.
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }
                }
              );
        }
    }

    #endregion

    #endregion

    #region Totalizer_7

    /// <summary>
    /// Chooses the flow for starting totalizer 7 from the write-lock feature.
    /// </summary>
    class StartIndividualTotalizer7GetFlow : MethodPage
    {
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public StartIndividualTotalizer7GetFlow(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// After the read, passes WriteLockEnabledFlowPage, StartTotalizer_7_FlowPage or
        /// BadStatusFeaturePage to callback. No callback is made if Controller or Device is null at
        /// completion.
        /// </summary>
        public override void GetFlow(GenericCallback callback)
        {
            // Each call reads the feature through a new reader.
            ReadFeatures readFeatuesObject = new ReadFeatures(Controller, _Log);
            List<string> featureList = new List<string>();
            // This name must match the IsFeatureEnabled check below.
            featureList.Add("IsWriteLockEnabled");
            // Branching happens in this delegate once the read completes.
            readFeatuesObject.VerifyFeatureRead(delegate(bool resultCallback)
            {
                // true means the read worked; the lock state is checked next.
                if (resultCallback)
                {
                    // Exits with no flow chosen if the controller or device is gone.
                    if (Controller == null || Controller.Device == null)
                    {
                        return;
                    }

                    // An enabled lock routes to the lock page instead of the start flow.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        // Lock off: continue into the totalizer 7 start flow.
                        callback("StartTotalizer_7_FlowPage");
                    }
                }
                else
                {
                    // Read failure is logged to console and file.
                    _Log.Error("StartIndividualTotalizer7GetFlow:OnNext: Features not enabled.", LogType.ConsoleFile);
                    // A failed read leads to the feature-error page.
                    callback("BadStatusFeaturePage");
                }
            }, featureList);
        }
    }// end of class

    /// <summary>
    /// Sends the totalizer 7 start write on Next and queues the outcome page.
    /// </summary>
    class StartTotalizers7Individually : MethodPage
    {
        /// <summary>
        ///     constructor
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public StartTotalizers7Individually(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Enables the widget and the Next button on entry when Wizard and Controller exist.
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
        /// Writes 11 to TOT_INV_CON. A non-error status for that key queues
        /// StartTotalizer_7_StartedFlowPage and sets Next; otherwise BadStatusAbortPage is queued.
        /// callback runs after the page is added.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Nothing is written and callback is skipped when either member is null.
            if (Wizard == null || Controller == null)
            {
                return;
            }

            // One item, looked up by the same key in the response.
            ItemValueCollection itemValuescollection = new ItemValueCollection();

            // Enum 11: Start totalizer 7
            itemValuescollection.Add(new ItemValue("TOT_INV_CON", 11));

            // The outcome is handled in the delegate once the write completes.
            Controller.WriteAsync(new OperationContext(), itemValuescollection,
                delegate(WriteResponse writeResponse)
                {
                    // If the page is detached by then, the response is ignored and callback is not
                    // called.
                    if (Wizard == null || Controller == null)
                    {
                        return;
                    }

                    // Missing response data counts as failure.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        // Queued before callback so the wizard moves to the abort page.
                        Wizard.AddMethodPage("BadStatusAbortPage");

                        callback();
                        return;
                    }

                    // Results lacking the written key are aborted.
                    if (writeResponse.ResultCollection.Contains("TOT_INV_CON"))
                    {
                        // Failure is decided only by StatusCode.IsError.
                        if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode))
                        {
                            // Logs the error status to console and file.
                            _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Start Totalizer 7 target value", LogType.ConsoleFile);
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback();
                            return;
                        }
                        else
                        {
                            // Success queues the page confirming that totalizer 7 started.
                            Wizard.AddMethodPage("StartTotalizer_7_StartedFlowPage");
                            // Next is set again so the user can reach the queued page.
                            Wizard.SetActionButtonState(MethodPageButtonState.Next);
                            callback();
                            return;
                        }
                    }
                    else
                    {
                        // Key missing: abort without logging.
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }
                }
              );
        }
    }


    #endregion
}// end of namespace
