/*
 * Picks the next page of the GSV method and hands its name to the callback. A feature read for
 * IsWriteLockEnabled runs first, and a device with write lock goes straight to
 * WriteLockEnabledFlowPage. Otherwise the measurement feature items are read offline at high
 * priority and tested in a fixed order: ED, then API, then any APM feature combined with the gas
 * licence flag, then whether GSV is already on. On the GSV path it may also store ModeAuto under
 * the controller key "ModeVal". GSVEnableOption later reads that key to decide whether the block
 * must go out of service before VOL_FLOW_TYPE is written.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Device;


namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Read callbcack to Get Flow is Enabled or not
    /// </summary>
    public class GSVGetFlow : MethodPage
    {
        /// <summary>
        /// Constructor of GetFlow
        /// </summary>
        /// <param name="logger"></param>
        public GSVGetFlow(ILogger logger):base(logger)
        {

        }
        /// <summary>
        /// Read callbcack to Get ,Flow is Enable or not
        /// </summary>
        /// <param name="callback"></param>
        public override void GetFlow(GenericCallback callback)
        {
            //Reads requried features first and gets back the result 
            ReadFeatures featureRead = new ReadFeatures(Controller, _Log);
            // Optional features passed as the last argument of VerifyFeatureRead. Only
            // IsWriteLockEnabled is listed, and Controller.Device.IsFeatureEnabled checks it
            // below.
            List<string> _optionalFeatures = new List<string>();
            _optionalFeatures.Add("IsWriteLockEnabled");
            // The feature read finishes asynchronously. Its bool says whether the read succeeded;
            // false routes to MethodCancelledPage.
            featureRead.VerifyFeatureRead(delegate(bool resultCallback)
            {
                // By the time the callback runs, the controller or device may be gone. In that
                // case it stops without choosing a page.
                if (Controller == null || Controller.Device == null)
                {
                    return;
                }

                if (resultCallback == true)
                {
                    // Write lock takes priority over every device feature, so no item read is made
                    // on this path.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback.Invoke("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        // Items read in one request. The branches below look them up by name in
                        // the response's ResultCollection.
                        ItemCollection gsvItems = new ItemCollection();
                        gsvItems.Add(new Item("tb_MEASUREMENT_FEATURES"));
                        gsvItems.Add(new Item("MEA_DEV_FEA_APM_CONT_FLOW"));
                        gsvItems.Add(new Item("MEA_DEV_APM_GAS_LIC_FLAG"));
                        gsvItems.Add(new Item("MEA_DEV_FEA_GSV"));
                        gsvItems.Add(new Item("MEA_DEV_FEA_ED"));
                        gsvItems.Add(new Item("MEA_DEV_FEA_API"));
                        gsvItems.Add(new Item("MEA_DEV_FEA_APM_VAR_NOC"));
                        gsvItems.Add(new Item("MEA_DEV_FEA_APM_VAR_FLOW"));
                        gsvItems.Add(new Item("MEA_DEV_FEA_APM_CONT_NOC"));
                        gsvItems.Add(new Item("device_tb_block_actual"));
                        // The read uses the controller's current session at high priority in
                        // offline mode. It continues in the delegate, which checks the controller
                        // and device again.
                        Controller.ReadAsync(new OperationContext() { OperationMode = OperationMode.Offline, Priority = Priorities.High, SessionID = Controller.SessionID }, gsvItems, delegate(ReadResponse readresponse)
                        {
                            if (Controller == null || Controller.Device == null)
                            {
                                return;
                            }
                            // A missing response or result collection is treated like a failed
                            // read and cancels the method.
                            if (readresponse == null || readresponse.ResultCollection == null)
                            {
                                _Log.Error("GSVGetFlow :: GetFlow : readresponse or  readresponse.ResultCollection is Null.", LogType.FileOnly);
                                // On a missing response or a failed read the method is cancelled.
                                callback.Invoke("MethodCancelledPage");
                                return;
                            }
                            //Check whether read operation failed or not
                            if (StatusCode.IsError(readresponse.Status.Code))
                            {
                                // The status code is logged before cancelling, so the device error
                                // stays traceable.
                                _Log.Error(string.Format("GSVGetFlow :: GetFlow : Read is Failed ,Response code : {0}", readresponse.Status.Code), LogType.FileOnly);
                                callback.Invoke("MethodCancelledPage");
                                return;
                            }
                            else
                            {
                                //if any APM feature is true, then the APM method page should get displayed.
                                int val = 0;
                                // val becomes 1 if any of the four APM features reads "True", and
                                // val6 becomes 1 if the gas licence flag reads "True". A flag
                                // counts only when its value is non-null and its string form is
                                // exactly "True".
                                int val6 = 0;
                                //Check whether MEA_DEV_FEA_APM_CONT_FLOW is available for the device or not
                                if ((readresponse.ResultCollection["MEA_DEV_FEA_APM_CONT_FLOW"].Value) != null && readresponse.ResultCollection["MEA_DEV_FEA_APM_CONT_FLOW"].Value.ToString() == "True" || (readresponse.ResultCollection["MEA_DEV_FEA_APM_CONT_NOC"].Value) != null && readresponse.ResultCollection["MEA_DEV_FEA_APM_CONT_NOC"].Value.ToString() == "True"
                                    || (readresponse.ResultCollection["MEA_DEV_FEA_APM_VAR_FLOW"].Value) != null && readresponse.ResultCollection["MEA_DEV_FEA_APM_VAR_FLOW"].Value.ToString() == "True" || (readresponse.ResultCollection["MEA_DEV_FEA_APM_VAR_NOC"].Value) != null && readresponse.ResultCollection["MEA_DEV_FEA_APM_VAR_NOC"].Value.ToString() == "True")
                                {
                                    // For example, with APM_VAR_NOC "True" and the others null or
                                    // "False", val is 1.
                                    val = 1;
                                }
                                if ((readresponse.ResultCollection["MEA_DEV_APM_GAS_LIC_FLAG"].Value) != null && readresponse.ResultCollection["MEA_DEV_APM_GAS_LIC_FLAG"].Value.ToString() == "True")
                                {
                                    // Together with val this selects APM page 1 (licence set) or
                                    // page 2 (licence not set).
                                    val6 = 1;
                                }
                                // ED is tested first, so a device with both ED and API "True" goes
                                // to GSV_CMFlowPage.
                                if (((readresponse.ResultCollection["MEA_DEV_FEA_ED"].Value) != null) && (((readresponse.ResultCollection["MEA_DEV_FEA_ED"].Value).ToString()) == "True"))
                                {
                                    callback.Invoke("GSV_CMFlowPage");                                    
                                } else if (((readresponse.ResultCollection["MEA_DEV_FEA_API"].Value) != null) && (((readresponse.ResultCollection["MEA_DEV_FEA_API"].Value).ToString()) == "True"))
                                {
                                    // API is only reached when ED is not "True".
                                    callback.Invoke("GSV_APIEnabledFlowPage");                                    
                                }else if (val == 1 && val6 == 1)
                                {
                                    // For example, CONT_FLOW "True" with licence "True" gives
                                    // val=1, val6=1 and this page.
                                    callback.Invoke("GSV_APMEnabledFlowPage1");                                    
                                }
                                else if (val == 1 && val6 == 0)
                                {
                                    // For example, CONT_FLOW "True" with licence "False" or null
                                    // gives val=1, val6=0 and this page.
                                    callback.Invoke("GSV_APMEnabledFlowPage2");                                    
                                }
                                else                            
                                {
                                    // Only reached when no ED, API or APM feature is set. An
                                    // actual block mode string of "8" stores ModeAuto under
                                    // "ModeVal". Any other value leaves "ModeVal" untouched, so a
                                    // value stored earlier stays.
                                    if ((readresponse.ResultCollection["device_tb_block_actual"].Value) != null && readresponse.ResultCollection["device_tb_block_actual"].Value.ToString() == "8")
                                    {
                                        //Set the controller object value
                                        Controller.SetObject("ModeVal", DTM5700FFConstants.ModeAuto);
                                    }
                                    //Check whether MEA_DEV_FEA_GSV is available for device or not
                                    if ((readresponse.ResultCollection["MEA_DEV_FEA_GSV"].Value) != null
                                       && readresponse.ResultCollection["MEA_DEV_FEA_GSV"].Value.ToString() == "True")
                                    {
                                        // GSV already reads "True", so the disable option page
                                        // follows.
                                        callback.Invoke("GSV_DisableOptionFlowPage");                                    
                                    }
                                    else
                                    {
                                        // GSV is not on, so the enable option page follows. Its
                                        // OnNext uses "ModeVal" to choose between taking the block
                                        // out of service and writing directly.
                                        callback.Invoke("GSV_EnableOptionFlowPage");                                    
                                    }
                                }
                            }
                        });//end of read                    
                    }
                }
                else
                {
                    // The feature read itself failed, so the method is cancelled without reading
                    // any items.
                    callback.Invoke("MethodCancelledPage");
                }
            }
            ,_optionalFeatures);
            //End of feature read
        }
    }
}
