/*
 * Shows the current Channel C assignment and writes the one the user picks. Enter reads CH_SEL_C,
 * turns its value into a localized label and puts that label in the CurrentChannelOption text,
 * then enables Next. OnNext turns three boolean data items into a code: FreqOutput gives 1,
 * DisOutput gives 11 and NoneOutput gives 6. It writes that code to CH_SEL_C. Codes 1 and 11 lead
 * to ChannelCAssignmentPage. Any other code finishes the method, first returning the block to auto
 * through ChangeBlockModeStatus when the shared "blockmodeVal" object is set.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Linq;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Class ChannelCOptionsPage.
    /// This class is implemented to select channel C assignment.
    /// </summary> 
    public class ChannelCOptionsPage : MethodPage
    {

        #region constants
        /// <summary>
        /// Passed to the ChangeBlockModeStatus helper made in OnNext.
        /// </summary>
        private ILogger _Logger;

        #endregion

        /// <summary>
        /// Initializes a new instance of the ChannelCOptionsPage class.
        /// </summary>
        /// <param name="logger">Logger instance.</param>       
        public ChannelCOptionsPage(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }
        /// <summary>
        /// This method is overridded method of method page and it is called when the page is entered.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null)
            {
                return;
            }

            // Next is blocked until the current assignment has been read and shown.
            Wizard.SetActionButtonState(MethodPageButtonState.BlockNextAndHidePrevious);
            ItemCollection readItems = new ItemCollection();
            // Only the channel selection item is read. Its raw value is used just to build the
            // label text.
            readItems.Add(new Item("CH_SEL_C"));

            // Read the values from the device
            Controller.ReadAsync(new OperationContext { SessionID = Controller.SessionID, OperationMode = OperationMode.Online }, readItems, (readResponse) =>
                 {
                     // The read callback may run after the page has been left, so it checks
                     // Controller and Wizard again.
                     if (Controller == null || Wizard == null)
                     {
                         return;
                     }

                     // After a missing response or an error status, the code logs and returns. The
                     // label is not set and the buttons stay as they were.
                     if (readResponse == null || readResponse.ResultCollection == null)
                     {
                         _Log.Error("ChannelCOptionsPage :: Enter : readresponse or  readresponse.ResultCollection is Null.");
                         return;
                     }
                     if (StatusCode.IsError(readResponse.Status))
                     {
                         _Log.Error(string.Format("ChannelCOptionsPage :: Enter : Read is Failed, Response code : {0}", readResponse.Status.Code));
                         return;
                     }

                     // Finds the CH_SEL_C result by name. If it is missing or has no value, the
                     // code logs and stops.
                     ItemValueResult itemValueResult = readResponse.ResultCollection.Where(RC => RC.Name == "CH_SEL_C").FirstOrDefault();
                     if (itemValueResult == null || itemValueResult.Value == null)
                     {
                         _Log.Error("ChannelCOptionsPage :: Enter : itemValueResult or  itemValueResult.Value is Null.");
                         return;
                     }
                     // The enum label looked up from the item name and the raw value is turned
                     // into display text by the resource provider. An empty result stops the code
                     // before the label is set.
                     string itemValueResultName = Controller.ResourceProvider.GetString(Controller.Device.FDADeviceConfiguration.GetEnumLabel(itemValueResult.Name, itemValueResult.Value.ToString()));
                     if (string.IsNullOrEmpty(itemValueResultName))
                     {
                         _Log.Error("ChannelCOptionsPage :: Enter : string is Null.");
                         return;
                     }
                     // The message text is built here in English. Only the channel name inside it
                     // comes from the resource lookup.
                     string chCStr = string.Format("Current 'Channel C' assignment is '{0}'.", itemValueResultName);

                     IControl control = Controller.GetControl("CurrentChannelOption");
                     if (control == null)
                     {
                         _Log.Error("ChannelCOptionsPage :: Enter : Failed to get the control");
                         return;
                     }

                     // Only a StaticTextBlock control gets the text. A control of any other type
                     // is left unchanged, but Next is still enabled.
                     StaticTextBlock curBlock = control as StaticTextBlock;
                     if (curBlock != null)
                     {
                         if (string.IsNullOrEmpty(chCStr) == false)
                         {
                             curBlock.SetLabelText(chCStr);
                         }
                     }
                     Wizard.IsWidgetEnabled = true;
                     Wizard.SetActionButtonState(MethodPageButtonState.BlockPreviousAndEnableNext);
                 });
        }

        /// <summary>
        /// This method is overridded method of method page and it is called when user navigate to next page.
        /// </summary>
        /// <param name="callback">Callback which contains next page id.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }

            // Stays 0 when none of the three items is "True", and 0 is then written.
            short channelCUserVal = 0;
            var genric = new ChangeBlockModeStatus(Controller, _Logger);
            DataItem freqItem = Controller.GetItem("FreqOutput");
            // The items are checked in order and a later match overrides an earlier one. For
            // example, if FreqOutput and NoneOutput are both "True", the value written is 6. A
            // boolean user value becomes "True" through ToString.
            if (freqItem != null && freqItem.UserValue != null && freqItem.UserValue.ToString() == "True")
            {
                channelCUserVal = 1;
            }
            DataItem disItem = Controller.GetItem("DisOutput");
            if (disItem != null && disItem.UserValue != null && disItem.UserValue.ToString() == "True")
            {
                channelCUserVal = 11;
            }
            DataItem noneItem = Controller.GetItem("NoneOutput");
            if (noneItem != null && noneItem.UserValue != null && noneItem.UserValue.ToString() == "True")
            {
                channelCUserVal = 6;
            }
            // The widgets are disabled for the duration of the write.
            Wizard.IsWidgetEnabled = false;
            ItemValueCollection itemsValues = new ItemValueCollection();
            itemsValues.Add(new ItemValue("CH_SEL_C", channelCUserVal));
            // The write goes out at normal priority, online, with the single CH_SEL_C value.
            Controller.WriteAsync(new OperationContext { Priority = Priorities.Normal, OperationMode = OperationMode.Online }, itemsValues, delegate(Client.WriteResponse writeResponse)
            {
                if (Controller == null || Wizard == null)
                {
                    return;
                }
                // A missing response is logged without calling callback, so the wizard does not
                // move on.
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error("ChannelCOptionsPage :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.");
                    return;
                }
                // An error status routes to AbortPage.
                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(string.Format("ChannelCOptionsPage :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code));
                    Wizard.AddMethodPage("AbortPage");
                    callback();
                    return;
                }
                // Codes 1 and 11 lead to ChannelCAssignmentPage. Codes 6 and 0 finish the method.
                if (channelCUserVal == 1 || channelCUserVal == 11)
                {
                    Wizard.AddMethodPage("ChannelCAssignmentPage");
                    callback();
                }
                else
                {
                    // Read after the write has completed. A non-null value means the block must be
                    // returned to auto before the method completes.
                    object blockVal = Controller.GetObject("blockmodeVal");
                    if (blockVal == null)
                    {
                        Wizard.AddMethodPage("MethodCompletePage");
                        callback();
                    }
                    else
                    {
                        if (genric != null)
                        {
                            // Layout3 is swapped for Layout4 while the mode change runs. The
                            // ReturnDTBToAutoMode abort step is removed because this page restores
                            // the mode itself.
                            HideOrShowControl("Layout3", false);
                            HideOrShowControl("Layout4", true);
                            Wizard.RemoveAbortMethod("ReturnDTBToAutoMode");
                            // Success leads to MethodCompletePage and failure to
                            // NotAbleToSetAutoPage.
                            genric.ChangeToAutoServiceMode(
                         delegate(bool resultCallback)
                         {
                             // Only Controller is checked here, and Wizard is then used directly.
                             if (Controller == null)
                             {
                                 return;
                             }
                             if (resultCallback == true)
                             {
                                 Wizard.AddMethodPage("MethodCompletePage");
                                 callback();
                             }
                             else
                             {
                                 Wizard.AddMethodPage("NotAbleToSetAutoPage");
                                 callback();
                             }

                         }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                        }
                    }
                }

            });

        }

        /// <summary>
        ///  Show or hide the control 
        /// </summary>
        /// <param name="name">control name</param>
        /// <param name="status">control status</param>
        private void HideOrShowControl(string name, bool status)
        {
            // Controls that don't exist are ignored.
            IControl controlObj = Controller.GetControl(name);
            if (controlObj != null)
            {
                IControl control = controlObj;
                if (control != null)
                {
                    control.Visible = status;
                }
            }
        }
    }
}
