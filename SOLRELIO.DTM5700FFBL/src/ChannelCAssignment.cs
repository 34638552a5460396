using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Linq;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Class ChannelCAssignment.
    /// This class is implemented to select the Channel C Assignment.
    /// </summary> 
    public class ChannelCAssignment : MethodPage
    {
        /// <summary>
        /// Holds the assignment read in Enter; it stays 0 until a read parses, and OnNext only goes
        /// on for 1 or 11.
        /// </summary>
        private short chanCVal;

        /// <summary>
        /// Initializes a new instance of the ChannelCAssignment class.
        /// </summary>
        /// <param name="logger">Logger instance.</param>       
        public ChannelCAssignment(ILogger logger)
            : base(logger)
        {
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
            Wizard.SetActionButtonState(MethodPageButtonState.BlockNextAndHidePrevious);
            ItemCollection readItems = new ItemCollection();
            readItems.Add(new Item("CH_SEL_C"));
            Controller.ReadAsync(new OperationContext { SessionID = Controller.SessionID, OperationMode = OperationMode.Online }, readItems, delegate(Client.ReadResponse readResponse)
            {

                if (Controller == null || Wizard == null)
                {
                    return;
                }
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("ChannelCAssignment :: Enter : readresponse or  readresponse.ResultCollection is Null.");
                    return;
                }
                if (StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error(string.Format("ChannelCAssignment :: Enter : Read is Failed, Response code : {0}", readResponse.Status.Code));
                    return;
                }

                ItemValueResult itemValueResult = readResponse.ResultCollection.Where(RC => RC.Name == "CH_SEL_C").FirstOrDefault();

                if (itemValueResult == null || itemValueResult.Value == null)
                {
                    _Log.Error("ChannelCAssignment :: Enter : itemValueResult or  itemValueResult.Value is Null.");
                    return;
                }
                // A parse failure leaves Next blocked, so OnNext cannot run with a stale value
                // from this read.
                if (!short.TryParse(itemValueResult.Value.ToString(), out chanCVal))
                {
                    _Log.Error("ChannelCAssignment :: Enter : Failed to convert the itemValueResult.Value.");
                    return;
                }
                foreach (ItemValueResult itemValue in readResponse.ResultCollection)
                {
                    if (itemValue != null && Controller != null)
                    {
                        DataItem dataItem = Controller.GetItem(itemValue.Name);
                        if (dataItem != null)
                        {
                            dataItem.SetDeviceValue(itemValue);

                        }
                    }
                }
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
            // Queued pages are cleared first so that only the page for the current assignment
            // follows.
            Wizard.RemoveAllPages();
            if (chanCVal == 1)
            {
                Wizard.AddMethodPage("ChannelCFreqOutSourcePage");
            }
            else if (chanCVal == 11)
            {
                Wizard.AddMethodPage("ChannelCDiscreteOuputPage");
            }
            else
            {
                // Any other value leaves the page queue empty and does not call the callback, so
                // the wizard does not move on.
                _Log.Error("ChannelCAssignment :: OnNext : Failed to get the Channel C Assignment Value");
                return;
            }
            callback();
        }

        /// <summary>
        /// This method is overridded method of method page and it is called when method page is as part of back navigation.
        /// </summary>
        public override void ReEnter()
        {
            base.ReEnter();
            // On back navigation the discrete output page is removed so that OnNext can queue the
            // right page again.
            Wizard.RemovePage("ChannelCDiscreteOuputPage");
            Wizard.SetActionButtonState(MethodPageButtonState.BlockPreviousAndEnableNext);
        }
    }
}
