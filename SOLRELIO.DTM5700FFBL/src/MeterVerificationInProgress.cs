/*
 * Shows the progress and result of a running meter verification by polling the device, then stores
 * the run index. Enter reads OutputBehaviour into outputType and calls SubscribeWidgetParameters,
 * whose interval subscription on six items feeds dispather_DeviceSubscriptionEvent. While the
 * abort code is 0 and the abort state is 1, the handler only updates the progress text; any other
 * decoded update shows a result or abort label, ends polling, swaps the abort methods and calls
 * WriteMeterVerificationStorage. OnNext then finishes, or first returns the block to automatic
 * mode. The SMVAborted object, set by MVAborted, suppresses the result labels and the enabling of
 * Next.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Linq;
using System.Text;

namespace SOLRELIO.DTM5700FFBL
{
    public class MeterVerificationInProgress : MethodPage
    {
        #region Local Variable Initialization
            /// <summary>
            /// Created in SubscribeWidgetParameters; the event handler ends it when a final state
            /// arrives or when the response is missing.
            /// </summary>
            private IDeviceDataSubscription _MVInProgressSubscription;
          
            /// <summary>
            /// Result collection from the latest update, kept so that the LPO, RPO and abort code
            /// values can be read again further down.
            /// </summary>
            private ItemValueResultCollection _Results;
            /// <summary>
            /// Decoded from FRF_MV_ABORTCODE on each update; 0 selects the progress and result
            /// branches, and any other value selects the abort-text branch.
            /// </summary>
            private Int16 abortCode;
            /// <summary>
            /// Decoded from FRF_MV_ABORTSTATE; with abortCode 0, a state of 1 keeps polling and 16
            /// selects the pass or fail check.
            /// </summary>
            private Int16 abortValue;
            /// <summary>
            /// Decoded from FRF_LAST_RUN_INDEX and written as FRF_DS_INDEX once polling stops.
            /// </summary>
            private UInt16 firstLastIndex;
            /// <summary>
            /// Decoded from FRF_MV_PROGRESS and formatted into the progress label; 0 leaves the
            /// label unchanged.
            /// </summary>
            private UInt16 mVProgressVal;
            
            bool IsSMVCompleted = false;
            private ILogger _log;
            /// <summary>
            /// Stays -1 when OutputBehaviour is not set, and the failure branch treats -1 like any
            /// other nonzero value.
            /// </summary>
            private int outputType = -1;


        #endregion

        #region MethodPage Overrides
            public MeterVerificationInProgress(ILogger logger) : base(logger)
            {
                this._log = logger;
            }
            public override void Enter()
            {
                if (this.Wizard == null || this.Controller == null)
                {
                    return;
                }
                this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
                this.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

                // When OutputBehaviour is not set, outputType keeps -1 and Next stays disabled
                // until the storage write succeeds.
                var outputBehavior = this.Controller.GetObject("OutputBehaviour");
                if(outputBehavior != null)
                {
                    bool parseSuccess = int.TryParse(outputBehavior.ToString(), out outputType);
                    // A value that does not parse as int ends Enter before subscribing, so no
                    // progress is shown and nothing on this page enables Next.
                    if(parseSuccess == false)
                    {
                        _Log.Error("MeterVerificationInProgress :: Enter : Failed to convert the object OutputBehavior.", LogType.FileOnly);
                        return;
                    }

                    // Any nonzero output type enables Next right away; for example, "2" parses to
                    // 2 and sets Next, while 0 leaves Next disabled until the index is stored.
                    if(outputType != 0)
                    {
                        this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
                    }

                }

                this.SubscribeWidgetParameters();
            }

            private void HideOrShowOrUpdateTextControls(string name, bool status, bool isLabelSet,string label)
            {
                if (this.Controller == null)
                {
                    return;
                }

                var resControl = this.Controller.GetControl(name);
                if (resControl == null)
                {
                    return;
                }
                var resultControl = resControl as StaticTextBlock;
                if (resultControl == null)
                {
                    return;
                }

                // The text is replaced only when isLabelSet is true; visibility is set either way,
                // and missing or non-StaticTextBlock controls are ignored.
                if(isLabelSet == true)
                {
                    resultControl.SetLabelText(label);
                }

                resultControl.Visible = status;
            }

            /// <summary>
            /// Function to Subscribe value of Parameters
            /// </summary>
            public void SubscribeWidgetParameters()
            {

                // The subscription is built from Device and SessionID; without them no update ever
                // reaches the handler.
                if (this.Controller == null || this.Controller.Device == null || this.Controller.SessionID == null ||this.Wizard == null)
                {
                    _Log.Error("MeterVerificationInProgress :: SubscribeWidgetParameters : Controller or Wizard is Null", LogType.FileOnly);
                    return;
                }

                // A new GUID gives each subscription its own id.
                this._MVInProgressSubscription = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(), this.Controller.Device, this.Controller.SessionID);
            

                // The handler is attached to this dispatcher, which wraps the subscription, and
                // not to the subscription itself.
                var dispatcher = new UIDispatcher(this._MVInProgressSubscription);
                this._MVInProgressSubscription.AddItem(new Item("FRF_MV_ABORTCODE"));
                this._MVInProgressSubscription.AddItem(new Item("FRF_MV_ABORTSTATE"));
                this._MVInProgressSubscription.AddItem(new Item("FRF_MV_PROGRESS"));
                this._MVInProgressSubscription.AddItem(new Item("FRF_STFLMT_LPO"));
                this._MVInProgressSubscription.AddItem(new Item("FRF_STFLMT_RPO"));
                // FRF_LAST_RUN_INDEX is checked for presence and null in the event handler, like
                // the other five items.
                this._MVInProgressSubscription.AddItem(new Item("FRF_LAST_RUN_INDEX"));   
                
               


                // The handler is attached before Subscribe is called, so the first update already
                // has a receiver.
                dispatcher.DeviceSubscriptionEvent += dispather_DeviceSubscriptionEvent;


                // Polled at interval 1 with low priority; the subscription is registered with the
                // device before Subscribe starts it.
                this._MVInProgressSubscription.SubscriptionInterval = 1;
                this._MVInProgressSubscription.Priority = Priorities.Low;
                this.Controller.Device.AddSubscription(this._MVInProgressSubscription);

                this._MVInProgressSubscription.Subscribe();

            }

            /// <summary>
            /// Dispather Device Subscribe event
            /// </summary>
            /// <param name="sender">Sender Data</param>
            /// <param name="eventArgs">Event Data</param>
            public void dispather_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
            {
                if (this.Controller == null || this.Controller.Device == null || this.Wizard==null)
                {
                    // Device may be the null that failed this check, so only Unsubscribe is called
                    // here.
                    if (this._MVInProgressSubscription != null)
                    {
                        this._MVInProgressSubscription.Unsubscribe();
                    }
                    _Log.Error("MeterVerificationInProgress :: dispather_DeviceSubscriptionEvent : Controller or Wizard is Null", LogType.FileOnly);
                    return;
                }

                if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
                {
                    // A missing response ends polling completely: the subscription is unsubscribed
                    // and removed from the device.
                    if(this._MVInProgressSubscription != null)
                    {
                        this._MVInProgressSubscription.Unsubscribe();
                        this.Controller.Device.RemoveSubscription(this._MVInProgressSubscription);
                    }
                    _Log.Error("MeterVerificationInProgress :: dispather_DeviceSubscriptionEvent : Response value is Null", LogType.FileOnly);

                    return;
                }

                // A bad status, a missing item or a null value skips only this update; polling
                // continues and the next update is tried.
                if (StatusCode.IsError(eventArgs.Response.Status))
                {
                    _Log.Error("MeterVerificationInProgress :: dispather_DeviceSubscriptionEvent : Response status is Bad", LogType.FileOnly);
                    return;
                }

                if (eventArgs.Response.ResultCollection.Contains("FRF_MV_ABORTCODE") == false || eventArgs.Response.ResultCollection.Contains("FRF_MV_ABORTSTATE") == false || eventArgs.Response.ResultCollection.Contains("FRF_MV_PROGRESS") == false || 
                    eventArgs.Response.ResultCollection.Contains("FRF_STFLMT_LPO")==false || eventArgs.Response.ResultCollection.Contains("FRF_STFLMT_RPO")==false || eventArgs.Response.ResultCollection.Contains("FRF_LAST_RUN_INDEX")==false)
                {
                    _Log.Error("MeterVerificationInProgress :: dispather_DeviceSubscriptionEvent : Response resultcollection is null", LogType.FileOnly);
                    return;
                }

                if (eventArgs.Response.ResultCollection["FRF_MV_ABORTCODE"].Value == null || eventArgs.Response.ResultCollection["FRF_MV_ABORTSTATE"].Value == null || eventArgs.Response.ResultCollection["FRF_MV_PROGRESS"].Value == null
                    || eventArgs.Response.ResultCollection["FRF_STFLMT_LPO"].Value == null || eventArgs.Response.ResultCollection["FRF_STFLMT_RPO"].Value == null || eventArgs.Response.ResultCollection["FRF_LAST_RUN_INDEX"].Value == null)
                {
                    _Log.Error("MeterVerificationInProgress :: dispather_DeviceSubscriptionEvent : Response resultcollection value is null", LogType.FileOnly);
                    return;
                }

                this._Results = eventArgs.Response.ResultCollection;

                // Values are parsed from their string form, and one that does not fit its type
                // skips the update. For example, -1 fails the UInt16 fields and 40000 fails the
                // Int16 fields.
                bool parseSuccess = Int16.TryParse(this._Results["FRF_MV_ABORTCODE"].Value.ToString(), out abortCode);
                if (parseSuccess == false)
                {
                    this._Log.Error(string.Format("MeterVerificationInProgress :: dispather_DeviceSubscriptionEvent : Failed to convert FRF MV ABORTCODE value {0} ", this._Results["FRF_MV_ABORTCODE"].Value.ToString()), LogType.FileOnly);
                    return;
                }

                bool parseSuccess1 = Int16.TryParse(this._Results["FRF_MV_ABORTSTATE"].Value.ToString(), out abortValue);
                if (parseSuccess1 == false)
                {
                    this._Log.Error(string.Format("MeterVerificationInProgress :: dispather_DeviceSubscriptionEvent : Failed to convert FRF MV ABORTSTATE value {0} ", this._Results["FRF_MV_ABORTSTATE"].Value.ToString()), LogType.FileOnly);
                    return;
                }

                bool parseSuccess3 = UInt16.TryParse(this._Results["FRF_LAST_RUN_INDEX"].Value.ToString(), out firstLastIndex);
                if (parseSuccess3 == false)
                {
                    this._Log.Error(string.Format("MeterVerificationInProgress :: dispather_DeviceSubscriptionEvent : Failed to convert FRF LAST RUN_INDEX value {0} ", this._Results["FRF_LAST_RUN_INDEX"].Value.ToString()), LogType.FileOnly);
                    return;
                }

                bool parseResult3 = UInt16.TryParse(this._Results["FRF_MV_PROGRESS"].Value.ToString(), out mVProgressVal);
                if(parseResult3 == false)
                {
                    this._Log.Error(string.Format("MeterVerificationInProgress :: dispather_DeviceSubscriptionEvent : Failed to convert FRF MV PROGRESS value {0} ", this._Results["FRF_MV_PROGRESS"].Value.ToString()), LogType.FileOnly);
                    return;
                }

                // ResourceProvider is checked here because every label below is loaded through it.
                if (this.Controller == null || this.Controller.Device == null || this.Controller.Device.ResourceProvider == null)
                {
                    _Log.Error("MeterVerificationInProgress :: dispather_DeviceSubscriptionEvent : Controller is null", LogType.FileOnly);
                    return;
                }
                

                // When MVAborted has set SMVAborted, no label is changed and the handler goes
                // straight to ending the subscription.
                var smvAbortedObject = this.Controller.GetObject("SMVAborted");
                if (smvAbortedObject == null)
                {
                    // This is the only branch that returns before the teardown below, so polling
                    // continues while the abort code is 0 and the state is 1. For example, a
                    // progress of 40 is formatted into MeterVerificationInProgresslabel, and a
                    // progress of 0 leaves the text as it is.
                    if ( abortCode == 0 && abortValue == 1)
                    {
                        var smvProgressString = string.Format(this.Controller.Device.ResourceProvider.GetString("MeterVerificationInProgresslabel"), mVProgressVal.ToString());

                        if (string.IsNullOrEmpty(smvProgressString) == false && mVProgressVal != 0)
                        {
                            this.HideOrShowOrUpdateTextControls("MVAborttxt",false,false,string.Empty);
                            this.HideOrShowOrUpdateTextControls("MeterVerificationInProgresstxt",true,true,smvProgressString);
                        }
                        return;
                    }
                    else if ( abortCode == 0 )
                    {
                        // With state 16 the result depends on FRF_STFLMT_LPO and FRF_STFLMT_RPO:
                        // if both are nonzero the failed label is shown, and if either is 0 the
                        // passed label is shown. For example, LPO 3 and RPO 5 show the failed
                        // label.
                        if (abortValue == 16)
                        {
                            var lpv = Convert.ToInt32(_Results["FRF_STFLMT_LPO"].Value);
                            var rpv = Convert.ToInt32(_Results["FRF_STFLMT_RPO"].Value);
                            if (lpv != 0 && rpv != 0)
                            {
                                // outputType 0 selects smart_mv_failed_label; any other value,
                                // including -1 when OutputBehaviour was not set, selects
                                // smart_mv_failed_label_1.
                                if(this.outputType == 0)
                                {  
                                    this.HideOrShowOrUpdateTextControls("MVAborttxt", false, false, string.Empty);
                                    this.HideOrShowOrUpdateTextControls("MeterVerificationInProgresstxt", true, true, base.Controller.ResourceProvider.GetString("smart_mv_failed_label"));
                                }
                                else
                                {
                                    this.HideOrShowOrUpdateTextControls("MVAborttxt", false, false, string.Empty);
                                    this.HideOrShowOrUpdateTextControls("MeterVerificationInProgresstxt", true, true, base.Controller.ResourceProvider.GetString("smart_mv_failed_label_1"));
                                }
                            }
                            else
                            {
                                // The passed branch sets only the progress text and leaves
                                // MVAborttxt's visibility as it was.
                                this.HideOrShowOrUpdateTextControls("MeterVerificationInProgresstxt", true, true, base.Controller.ResourceProvider.GetString("smart_mv_passed_label"));
                            }
                        }
                        else
                        {
                            // Abort code 0 with any state other than 1 or 16 shows the general
                            // error label.
                            this.HideOrShowOrUpdateTextControls("MVAborttxt", false, false, string.Empty);
                            this.HideOrShowOrUpdateTextControls("MeterVerificationInProgresstxt", true, true, base.Controller.ResourceProvider.GetString("meter_ver_error_label"));
                        }

                    }
                    else
                    {
                        // A nonzero abort code is looked up in FRFMAbortEnum. The matching item's
                        // text is itself a resource key, which is translated and inserted into
                        // smart_meter_ver_aborted_label. If the enumeration or the item is not
                        // found, no text changes, but the teardown still runs.
                        var enumDef = this.Controller.Device.FDADeviceConfiguration.GetEnumeration("FRFMAbortEnum");
                        if (enumDef != null)
                        {
                            var enumItemDef = enumDef.GetItemMatchingValue(Convert.ToInt16(_Results["FRF_MV_ABORTCODE"].Value).ToString());
                            if (enumItemDef != null)
                            {
                                var smvAbortedString = string.Format(this.Controller.Device.ResourceProvider.GetString("smart_meter_ver_aborted_label"), this.Controller.Device.ResourceProvider.GetString(enumItemDef.Text));
                                if (string.IsNullOrEmpty(smvAbortedString) == false)
                                {
                                    this.HideOrShowOrUpdateTextControls("MeterVerificationInProgresstxt", true, true, smvAbortedString);
                                }

                            }
                        }

                    }
                }

                // Reached for every final state and whenever SMVAborted is set: polling stops,
                // MVAborted stops being the abort page, and ReturnMVTBToAuto takes its place when
                // modeVal is set.
                this._MVInProgressSubscription.Unsubscribe();
                this.Controller.Device.RemoveSubscription(this._MVInProgressSubscription);

                this.Wizard.RemoveAbortMethod("MVAborted");

                var operationMode = this.Controller.GetObject("modeVal");
                if (operationMode != null)
                {
                    this.Wizard.AddAbortMethod("ReturnMVTBToAuto", true);
                }
                // The index from this same update is stored, and Next is enabled in the write
                // callback.
                this.WriteMeterVerificationStorage(firstLastIndex);

            }


            /// <summary>
            /// Function to Write meter verification Index into External Device
            /// </summary>
            /// <param name="firstLastIndex">Total No.of.Attempts of Meter Verification Taken by the User</param>
            public void WriteMeterVerificationStorage(UInt16 firstLastIndex)
            {
                if (this.Controller == null || this.Controller.Device == null)
                {
                    return;
                }
                // A single-item online write of the index; unlike the other writes, no Priority is
                // given.
                var writeItems = new ItemValueCollection();
                writeItems.Add(new ItemValue("FRF_DS_INDEX", firstLastIndex));
                this.Controller.WriteAsync(
                     new OperationContext
                     {
                         OperationMode = OperationMode.Online
                     },
                     writeItems,
                     new DeviceWriteCallback(writeResponse =>
                     {


                         if (this.Controller == null || this.Wizard == null)
                         {
                             return;
                         }
                         if (writeResponse == null || writeResponse.ResultCollection == null)
                         {
                             _Log.Error("MeterVerificationInProgress :: WriteMeterVerificationStorage : writeResponse or  writeResponse.ResultCollection is Null.",LogType.FileOnly);
                             return;
                         }

                         if (StatusCode.IsError(writeResponse.Status.Code))
                         {
                             _Log.Error("MeterVerificationInProgress ::  WriteMeterVerificationStorage : Write is Failed",LogType.FileOnly);
                             return;
                         }
                        // Next is enabled only after a successful write and only when SMVAborted
                        // is not set; a failed write only logs and leaves Next disabled.
                        var smvAbortdeValue = this.Controller.GetObject("SMVAborted");
                        if (smvAbortdeValue == null)
                        {
                            this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
                        }

                         return;
                     })
                 );
            }



            //Go to Next Module
            public override void OnNext(LoadNextCallback callback)
            {

                if (this.Controller == null)
                {
                    return;
                }
                // Without modeVal the method completes directly; with it, the block is first
                // returned to automatic mode and the next page depends on whether that worked.
                var operationMode = this.Controller.GetObject("modeVal");
                if (operationMode == null)
                {
                    this.Wizard.AddMethodPage("MethodCompletePage");
                    callback();
                    return;
                }
                else
                {
                    // Layout3 is hidden and Layout4 is shown while the mode change runs.
                    this.HideOrShowControl("Layout3", false);
                    this.HideOrShowControl("Layout4", true);
                    var modeBlockSrvc = new ChangeBlockModeStatus(this.Controller, this._log);
                    // ReturnMVTBToAuto is removed before the mode change starts, so it is not
                    // registered while ChangeToAutoServiceMode runs.
                    this.Wizard.RemoveAbortMethod("ReturnMVTBToAuto");
                    if (modeBlockSrvc != null)
                    {
                        
                        modeBlockSrvc.ChangeToAutoServiceMode((resultCallback => {

                            if (this.Controller == null || this.Wizard == null)
                            {
                                return;
                            }
                            // On success MethodCompletePage is queued, and on failure
                            // NotAbleToSetAutoPage; in both cases callback is called only after
                            // the page is queued.
                            if (resultCallback)
                            {
                                this.Wizard.AddMethodPage("MethodCompletePage");
                                callback();
                            }
                            else
                            {
                                this.Wizard.AddMethodPage("NotAbleToSetAutoPage");
                                callback();
                            }
                        }), SOLRELIO.Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MVTBTargetParam).ToString(),
                        SOLRELIO.Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MVTBActualParam).ToString());
                        
                    }
                }

            }

            /// <summary>
            /// Function to Show or Hide the Respected Layout Control
            /// </summary>
            /// <param name="name">Display Text Control Name</param>
            /// <param name="status">Status Either true or false</param>
            private void HideOrShowControl(string name, bool status)
            {

                // Unlike HideOrShowOrUpdateTextControls, this sets Visible on a control of any
                // type found under the name; a missing name changes nothing.
                var resControl = this.Controller.GetControl(name);

                if (resControl != null)
                {
                    var resultControl = resControl;
                    if (resultControl != null)
                    {
                        resultControl.Visible = status;

                    }
                }
            }

            #endregion



   }
}
