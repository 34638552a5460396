/*
 * Shows the outcome of the zero verification. On entry only Cancel is enabled while
 * FLOW_VERIFY_ZERO is read. The read callback maps the returned value to an enum label name
 * through the device configuration, looks up that label's text in the resource provider, writes it
 * into the ZeroVerificationStatus text block, and then enables Next. OnNext queues
 * MethodCompletePage and calls the wizard's callback.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Core;
using System.Linq;
using System.Text;

namespace SOLRELIO.DTM5700FFBL
{
    public class ZeroVerificationResult : MethodPage
    {
        /// <summary>
        /// Holds the same logger instance that is passed to the base constructor.
        /// </summary>
        private ILogger _Logger;

        public ZeroVerificationResult(ILogger logger) : base(logger)
        {
            _Logger = logger;
        }

        public override void Enter()
        {
            if (Controller == null)
                return;

            // Only Cancel is allowed until a result has been shown, so the user cannot advance
            // before the read finishes.
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);

            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("FLOW_VERIFY_ZERO"));

            Controller.ReadAsync(new OperationContext() { Priority = Priorities.High, OperationMode = OperationMode.Online }, itemCollection,
                       new Delegates.DeviceReadCallback((readresponse) =>
                       {
                           if (Controller == null || Wizard == null)
                               return;

                           // Each failure check from here on returns without enabling Next,
                           // leaving Cancel as the only way off the page.
                           if (readresponse == null || readresponse.ResultCollection == null)
                           {
                               _Log.Error("ZeroVerificationResult :: Enter : readresponse or  readresponse.ResultCollection is Null.", new LogType());
                               return;
                           }

                           if (StatusCode.IsError(readresponse.Status))
                           {
                               _Log.Error(string.Format("ZeroVerificationResult :: Enter : Read is Failed, Response code : {0}", readresponse.Status.Code), new LogType());
                               return;
                           }

                           // The result is picked by name rather than by position; FirstOrDefault
                           // gives null when the item is missing, which the next check handles.
                           ItemValueResult itemValueResult = (from RC in readresponse.ResultCollection where RC.Name == "FLOW_VERIFY_ZERO" select RC).FirstOrDefault();

                           if (itemValueResult == null || itemValueResult.Value == null)
                           {
                               _Log.Error("ZeroVerificationResult :: Enter : itemValueResult or  itemValueResult.Value is Null.", new LogType());
                               return;
                           }

                           // The raw value is first turned into a label key and the key is then
                           // resolved to display text; an empty text stops here and Next stays
                           // disabled.
                           string lable = Controller.Device.FDADeviceConfiguration.GetEnumLabel(itemValueResult.Name,itemValueResult.Value.ToString()); // Get Enum label name

                           string getLableText = Controller.ResourceProvider.GetString(lable);// Get Enum label Text
                           if (string.IsNullOrEmpty(getLableText))
                           {
                               _Log.Error("ZeroVerificationResult :: Enter : string is Null.", new LogType());
                               return;
                           }

                           IControl controlZeroVerificationStatus = Controller.GetControl("ZeroVerificationStatus");

                           if (controlZeroVerificationStatus == null)
                           {
                               _Log.Error("ZeroVerificationResult :: Enter : Failed to get the control", new LogType());
                               return;
                           }

                           StaticTextBlock zeroResultBlock;
                           zeroResultBlock = controlZeroVerificationStatus as StaticTextBlock;

                           // If the control is not a StaticTextBlock, no text is set, but Next is
                           // still enabled below.
                           if (zeroResultBlock != null)
                           {
                               zeroResultBlock.SetLabelText(getLableText); // sets text value 
                           }
                           Wizard.SetActionButtonState(MethodPageButtonState.Next);

                       }));
        }
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
                return;

            // The completion page is queued before callback runs, so the wizard loads it next.
            Wizard.AddMethodPage("MethodCompletePage");
            callback();
        }
    }
}
