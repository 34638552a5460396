using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Linq;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// DiscreteOutputResult FlowPage entry page, which has to show the Discrete Output (DO) block READ value .
    /// </summary>
    public class DiscreteOutputResult : MethodPage
    {
        public DiscreteOutputResult(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Entry for the DiscreteOutputResult page  which has to read the DO_FIX_STATE and updates the DO Fix value label on the widget 
        /// </summary>
        public override void Enter()
        {
            if (Controller == null)
                return;
            // The action button stays disabled until the read has completed and the label has been
            // filled in; any early return in the callback leaves it disabled.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            //Reading the DO_FIX_STATE configured value 
            var itemCollection = new ItemCollection();
            itemCollection.Add(new Item("DO_FIX_STATE"));
            // The read is asynchronous. The callback runs later and checks Controller and Wizard
            // again, because the page may have been left in the meantime.
            Controller.ReadAsync(new OperationContext() { SessionID = Controller.SessionID, OperationMode = OperationMode.Online }, itemCollection,
                readResponse =>
                {
                    if (Controller == null || Wizard == null)
                        return;

                    // Checks whether the return value is null 
                    if (readResponse == null || readResponse.ResultCollection == null)
                    {
                        _Log.Error("DiscreteOutputResult :: Enter : readResponse or  readResponse.ResultCollection is Null.", LogType.Application);
                        return;
                    }
                    // checks whether the Read is success or failure 
                    if (StatusCode.IsError(readResponse.Status))
                    {
                        _Log.Error(String.Format("DiscreteOutputResult :: Enter : Read is Failed , Response code : {0}", readResponse.Status.Code), LogType.Application);
                        return;
                    }
                    // The item is looked up by name rather than by position, so extra or reordered
                    // entries in the result do not matter.
                    var itemValueResult = readResponse.ResultCollection.Where(RC => RC.Name == "DO_FIX_STATE").FirstOrDefault();

                    // checks whether the Item-value result has null value 
                    if (itemValueResult == null || itemValueResult.Value == null)
                    {
                        _Log.Error("DiscreteOutputResult :: Enter : itemValueResult or  itemValueResult.Value is Null.", LogType.Application);
                        return;
                    }
                    //Lod the DO string and  the Enum value 
                    var discreteString = Controller.ResourceProvider.GetString("discrete_out_fix_label");
                    // The raw device value is mapped to an enum label key, and that key is then
                    // resolved to display text. If no label matches, the text is empty and the
                    // page logs an error.
                    var EnumText = Controller.ResourceProvider.GetString(Controller.Device.FDADeviceConfiguration.GetEnumLabel(itemValueResult.Name, itemValueResult.Value.ToString()));

                    if (string.IsNullOrEmpty(discreteString) || string.IsNullOrEmpty(EnumText))
                    {
                        _Log.Error("DiscreteOutputResult :: Enter : discreteString or EnumText is Null or Empty", LogType.Application);
                        return;

                    }
                    // Gettig the static text block to update the DO FIX config value on the label 
                    var discreteoutmsgTextblock = Controller.GetControl("DiscreteOutputmsg");
                    if (discreteoutmsgTextblock == null)
                    {
                        _Log.Error("DiscreteOutputResult :: Enter : Failed to get the control DiscreteOutputmsg ", LogType.Application);
                        return;
                    }
                    // The discrete_out_fix_label resource must contain a {0} placeholder, which
                    // receives the enum text.
                    String messageText = String.Format(discreteString, EnumText);
                    var discreteoutmsgTextbox = discreteoutmsgTextblock as StaticTextBlock;
                    if (discreteoutmsgTextbox != null && !string.IsNullOrEmpty(messageText))
                        discreteoutmsgTextbox.SetLabelText(messageText);

                    // The action button is hidden only on the success path, after the label has
                    // been set.
                    Wizard.SetActionButtonState(MethodPageButtonState.Next);
                });
        }

        /// <summary>
        /// OnNext overriden logic to invoke the callbacks as per the workflow.
        /// </summary>
        /// <param name="callback"> Load Next callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // The pages are cleared before the null check, so a null Wizard would fail here and
            // the logged branch below is never reached.
            Wizard.RemoveAllPages();
            if (Wizard == null)
            {
                _Log.Error("DiscreteOutputResult :: OnNext : Wizard is null.", LogType.Application);
                return;
            }
            // The wizard restarts at the entry page, so the discrete output flow can be run again.
            Wizard.AddMethodPage("DiscreteOutputEntryPage");
            callback();
        }
    }
}
