/*
 * Loads the frequency and pulse output scaling parameters from the device into the page's data
 * items, then on Next either opens the scaling-method choice or finishes the method. Enter reads
 * nine items online and copies each result into its DataItem before enabling the widget and the
 * Next button. OnNext branches on the FREQUENT_OUTPUT_SCALING user value and on whether a
 * blockmodeVal object is stored; in that last case it switches the block back to auto mode before
 * showing the completion or failure page. OnBack re-enables Next, which OnNext disables.
 */
using System.Linq;
using System.Windows;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Core;
using SOLRELIO.Util;
using SOLRELIO.Delegates;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM5700FFBL
{
    public class ChanCFrequencyOutputScaling : MethodPage
    {
        /// <summary>
        /// Kept so OnNext can hand the same logger to ChangeBlockModeStatus.
        /// </summary>
        private ILogger _Logger;

        #region Constructors

        /// <summary>
        /// Construct a Frequency/Pulse Output Scaling Method
        /// </summary>
        /// <param name="logger"></param>
        public ChanCFrequencyOutputScaling(ILogger logger) :
            base(logger)
        {
            _Logger = logger;
        }
        #endregion

        #region MethodPage Overrides
        /// <summary>
        /// Reads the frequency output scaling parameters from the device
        /// </summary>
        public override void Enter()
        {
            if (Controller == null)
                return;

            // All nine items go in one read request, so a single error status leaves every item
            // without a new device value.
            ItemCollection items = new ItemCollection();
            items.Add(new Item("FO_SCALING_METHOD"));
            items.Add(new Item("FO_FRQ_FAC"));
            items.Add(new Item("FO_FLOW_FAC"));
            items.Add(new Item("FO_PULSES_PER_UNIT"));
            items.Add(new Item("FO_UNITS_PER_PULSE"));
            items.Add(new Item("FO_SRC_UNITS"));
            items.Add(new Item("VFLOW_SPL_UNIT_STR"));
            items.Add(new Item("MFLOW_SPL_UNIT_STR"));
            items.Add(new Item("GSV_FLOWTEXT"));


            Controller.ReadAsync(new OperationContext()
                                {SessionID = Controller.SessionID, OperationMode = OperationMode.Online},
                items, (readResponse) =>
                {
                    if (Controller == null || Wizard == null)
                        return;

                    // On a null response or an error status the method returns before enabling the
                    // widget or the Next button.
                    if (readResponse == null || readResponse.ResultCollection == null)
                    {
                        _Log.Error("ChanCFreqOutputFaultAction :: Enter : readresponse or  readresponse.ResultCollection is Null.",
                                    LogType.FileOnly);
                        return;
                    }

                    if (StatusCode.IsError(readResponse.Status))
                    {
                        _Log.Error(string.Format("ChanCFreqOutputFaultAction :: Enter : Read is Failed, Response code : {0}", readResponse.Status.Code),
                                    LogType.FileOnly);
                        return;
                    }

                    // Results are copied only when no ProcessAbort object is stored; otherwise the
                    // widget and Next button are left untouched.
                    object isAbort = Controller.GetObject("ProcessAbort");
                    if (isAbort == null)
                    {
                        foreach (ItemValueResult readItemValueResult in readResponse.ResultCollection)
                        {
                            if (readItemValueResult != null && Controller != null)
                            {
                                // Results are matched to data items by name; a result whose name
                                // has no DataItem is skipped.
                                DataItem _devTagItem = Controller.GetItem(readItemValueResult.Name);
                                if (_devTagItem != null)
                                {
                                    _devTagItem.SetDeviceValue(readItemValueResult);
                                }
                            }
                        }
                        Wizard.IsWidgetEnabled = true;

                        Wizard.SetActionButtonState(MethodPageButtonState.Next);
                        
                    }
                });
        }


        /// <summary>
        /// on click of next
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
                return;
            // Next is disabled on every branch below; OnBack is what sets it back to Next.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            object findBlockVal = Controller.GetObject("blockmodeVal");
            ChangeBlockModeStatus changeBlockMode = new ChangeBlockModeStatus(Controller, _Logger);
            DataItem freqoutput = Controller.GetItem("FREQUENT_OUTPUT_SCALING");
           // Only the exact string "1" opens the choice page; any other value, or a missing item,
           // falls through. The choice page is appended without clearing queued pages, while the
           // no-block-mode branch clears them first.
           if (freqoutput != null && freqoutput.UserValue!=null && freqoutput.UserValue.ToString()=="1")
            {
                Wizard.AddMethodPage("ChooseFreqOutScalingPage");
                callback.Invoke();
            }
            else if (findBlockVal == null)
            {
                Wizard.RemoveAllPages();
                Wizard.AddMethodPage("MethodCompletePage");
                callback.Invoke();
            }
            else
            {
                if (changeBlockMode != null)
                {
                    // Swaps the visible layout from Layout1 to Layout4 and removes the
                    // ReturnDTBToAutoMode abort action before the change to auto mode starts.
                    HideOrShowControl("Layout1", false);
                    HideOrShowControl("Layout4", true);
                    Wizard.RemoveAbortMethod("ReturnDTBToAutoMode");
                    // Passes the enum descriptions of DeviceTBTargetParam and DeviceTBActualParam;
                    // the page shown depends only on the bool result, and neither outcome clears
                    // queued pages first.
                    changeBlockMode.ChangeToAutoServiceMode((resultCallback) =>
                        {
                            if (Controller == null || Wizard == null)
                                return;

                            if (resultCallback)
                            {
                                Wizard.AddMethodPage("MethodCompletePage");
                                callback.Invoke();
                            }
                            else
                            {
                                Wizard.AddMethodPage("NotAbleToSetAutoPage");
                                callback.Invoke();
                            }
                        }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(),
                           EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                }
            }            
        }

        /// <summary>
        /// Shows or hides a layout by name, reached as IControl; names that are missing are ignored.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            // Controller is not checked here; the only caller reaches this after its own
            // Controller check.
            IControl control = Controller.GetControl(name);
           
            if (control != null)
            {
                IControl stackLayout = control;
                if (stackLayout != null)
                {
                    stackLayout.Visible = status;
                }
            }
        }
        /// <summary>
        /// Back Button
        /// </summary>
        public override void OnBack()
        {
            // Runs the base navigation first, then restores the Next button that OnNext disabled.
            base.OnBack();
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }        
        #endregion
    }
}
