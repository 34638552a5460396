/*
 * Handles Next on the page that turns on GSV while the block is in Auto. It is reached from
 * GSVEnableOption when "ModeVal" is set. It first switches the measurement transducer block to out
 * of service through ChangeBlockModeStatus. On success it registers GSVReturnToAutoModePage as an
 * abort method, then writes VOL_FLOW_TYPE = 1 offline at high priority. The write result leads to
 * GSV_IsEnabledFlowPage or BadStatusAbortPage. If the mode change fails, it leads to
 * NotAbleToSetOOS.
 */
using System;
using System.Linq;
using SOLRELIO.UI;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Util;
using System.Windows;

namespace SOLRELIO.DTM5700FFBL
{
    ///Device write and read callback to check Whether device in Out of Service or not
    public class GSVToEnableDeviceOutOfService : MethodPage
    {
        ///object to log the Method information
        private ILogger _Logger;
        ///Constructor of the class GSVToEnableDeviceOutOfService
        public GSVToEnableDeviceOutOfService(ILogger logger) : base(logger)
        {
            // Kept separately from the base logger so it can be handed to ChangeBlockModeStatus.
            _Logger = logger;
        }
        ///callback to Check Whether device in Out of Service or not
        public override void OnNext(LoadNextCallback callback)
        {
            //make to sure that controller is not null.
            if(Controller == null)
            {
                // Without a controller no mode change or write can start. The method logs and
                // stops without queuing a page.
                _Log.Error("GSVToEnableDeviceOutOfService:OnNext: Controller is null", LogType.FileOnly);
                return;
            }
            //To disable the Next button in Method page 
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
            // A new helper is built on each Next, bound to the current controller.
            ChangeBlockModeStatus changeBlockMode = new ChangeBlockModeStatus(Controller, _Logger);

            if (changeBlockMode != null)
            {
                // The target and actual parameter names are passed as the enum descriptions of the
                // measurement TB parameters. The result arrives later through this delegate.
                changeBlockMode.ChangeToOOSMode(delegate(bool resultCallback)
                {
                    // The wizard or controller may have been released while the mode change ran.
                    // Nothing more is done then.
                    if (Controller == null || Wizard == null)
                    {
                        return;
                    }
                    if (!resultCallback)
                    {
                        _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Measurement TB target value", LogType.FileOnly);
                        // The block did not reach out of service, so the failure page is queued
                        // instead of writing.
                        this.Wizard.AddMethodPage("NotAbleToSetOOS");
                        callback.Invoke();
                        return;
                    }
                    else
                    {
                        // Registered before the write, so it stays in place even when the write
                        // below fails and BadStatusAbortPage is queued.
                        this.Wizard.AddAbortMethod("GSVReturnToAutoModePage", true);
                        // The same VOL_FLOW_TYPE = 1 write that GSVEnableOption makes directly
                        // when no block mode was stored.
                        ItemValueCollection writeItemValueCollection = new ItemValueCollection();
                        //Writing to the volumetric flow type variable
                        writeItemValueCollection.Add(new ItemValue("VOL_FLOW_TYPE", 1));
                        //Write data to device for the Obtained items
                        Controller.WriteAsync(new OperationContext() { Priority = Priorities.High, OperationMode = OperationMode.Offline }, writeItemValueCollection, delegate(WriteResponse gsvwriteResponse)
                        {
                            if (Controller == null || Wizard == null)
                            {
                                return;
                            }
                            // A response without a VOL_FLOW_TYPE result is handled like a failed
                            // write.
                            if (gsvwriteResponse == null || gsvwriteResponse.ResultCollection == null || !gsvwriteResponse.ResultCollection.Contains("VOL_FLOW_TYPE"))
                            {
                                _Log.Error("GSVToEnableDeviceOutOfService::OnNext:gsvwriteResponse or Controller is Null", LogType.FileOnly);
                                this.Wizard.AddMethodPage("BadStatusAbortPage");
                                callback.Invoke();
                                return;
                            }
                            //Check whether write operation is successful or not.
                            if (StatusCode.IsError(gsvwriteResponse.Status.Code))
                            {
                                // An error status on the write also ends at BadStatusAbortPage.
                                _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Measurement TB target value", LogType.FileOnly);
                                this.Wizard.AddMethodPage("BadStatusAbortPage");
                                callback.Invoke();
                                return;
                            }
                            else
                            {
                                // Both this page and GSVEnableOption's direct write path continue
                                // at GSV_IsEnabledFlowPage.
                                this.Wizard.AddMethodPage("GSV_IsEnabledFlowPage");
                                callback.Invoke();
                            }
                        });
                      }
                }, DeviceBlockConfigParam.MeasurementTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.MeasurementTBActualParam.GetEnumDescription().ToString());
            }
        }
    }
}
