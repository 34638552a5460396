using System;
using System.Linq;
using System.Windows.Forms;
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
    /// <summary>
    /// Device write and read callback to check enable option of GSV is true or not
    /// </summary>
    public class GSVEnableOption : MethodPage
    {        
        
        /// <summary>
        /// Objectof class GSVEnableOption
        /// </summary>
        /// <param name="logger"></param>
        public GSVEnableOption(ILogger logger):base(logger)
        { 
        }
       
        /// <summary>
        /// Enables the widgets and the Next button
        /// </summary>
        public override void Enter()
        {
            // The widgets and the Next button are re-enabled on every entry, so the page is usable
            // again after going back to it.
            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }
        /// <summary>
        /// Device write and read callback to check enable option of GSV is true or not
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            //Block mode value stored by the previous page
            object modeVal = null;
            // Validate Controller
            if (this.Controller == null)
            {
                _Log.Error("GSVEnableOption:OnNext: Controller Not Found, Controller is null", LogType.FileOnly);
                return;
            }
            // ModeVal is set by GSVGetFlow only when the block's actual mode reads 8; it may be
            // null.
            modeVal = this.Controller.GetObject("ModeVal");
            //Get GSV Enable option checkbox from Bindable ItemCollection
            DataItemCollection _Bindableitems = this.Controller.BindableItemCollection;
            if (_Bindableitems == null)
            {
                _Log.Error("GSVEnableOption:OnNext:Failed to navigate, BindableItemCollection is null", LogType.FileOnly);
                return;
            }
            // Only the exact string "True" counts as the user choosing Yes; any other value or a
            // missing item ends the method.
            if (_Bindableitems.Contains("btn_Yes") && _Bindableitems["btn_Yes"].UserValue != null && _Bindableitems["btn_Yes"].UserValue.ToString() == "True")
            {
                //check whether the block mode value is set
                if (null != modeVal)
                {                    
                    //Add the next method page is set the device out of service
                    this.Wizard.AddMethodPage("GSV_EnableDeviceOutOfServiceFlowPage");
                    // A stored mode value means the block must be taken out of service first, so
                    // the flow type is written on that page instead of here.
                    callback.Invoke();
                }
                else
                {
                    // Widgets are disabled so the choice cannot change while the write is pending.
                    Wizard.IsWidgetEnabled = false;
                    //Wrie values to the flow_type
                    ItemValueCollection writeValues = new ItemValueCollection();                    
                    // Without a stored mode value the flow type is written directly, without a
                    // block mode change.
                    writeValues.Add(new ItemValue("VOL_FLOW_TYPE", 1));
                    //Write data to device for the Obtained items
                    Controller.WriteAsync(new OperationContext() {Priority=Priorities.High,OperationMode = OperationMode.Offline }, writeValues, delegate(WriteResponse gsvwriteResponse)
                    {
                        if(this.Controller == null || this.Wizard == null)
                        {
                            return;
                        }                        
                        //Check whether write operation is successful or not.
                        if (gsvwriteResponse == null || gsvwriteResponse.ResultCollection == null || !gsvwriteResponse.ResultCollection.Contains("VOL_FLOW_TYPE"))
                        {
                            _Log.Error("GSVEnableOption :: OnNext : Failed to navigate, gsvwriteResponse or Controller is null", LogType.FileOnly);
                            // A response without a result for VOL_FLOW_TYPE is treated the same as
                            // a failed write.
                            this.Wizard.AddMethodPage("BadStatusAbortPage");
                            callback.Invoke();
                            return;
                        }
                        //Check whether write operation is successful or not.
                        if (StatusCode.IsError(gsvwriteResponse.Status))
                        {
                            _Log.Error("GSVEnableOption :: OnNext : Failed to write Measurement TB target value", LogType.FileOnly);
                            this.Wizard.AddMethodPage("BadStatusAbortPage");
                            callback.Invoke();
                            return;
                        }
                        else
                        {
                            this.Wizard.AddMethodPage("GSV_IsEnabledFlowPage");
                            callback.Invoke();
                        }
                    });
                    //End of write
                }
            }
            else
            {
                // Answering No skips all writes and ends the method.
                this.Wizard.AddMethodPage("MethodCompletePage");
                callback.Invoke();
            }

        }
    }
}
