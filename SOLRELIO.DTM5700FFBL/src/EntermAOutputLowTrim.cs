/*
 * Handles Next on the low-end step of the mA output trim. It checks for hot items with bad status
 * or communication errors, and sends the wizard to BadStatusAbortPage if any exist. Otherwise it
 * writes the UserValue of MAO_FIXED_CURRENT, together with 1 for MAO_START_LO_TRM, in one online,
 * high-priority request. A failed write queues BadStatusAbortPage and a successful one queues
 * VerifymAOutputPage. On success it sets the controller object "MAOutput" to 4, and this non-null
 * value tells VerifymAOutput the low end was just trimmed.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class EntermAOutputLowTrim : MethodPage
    {
        public EntermAOutputLowTrim(ILogger logger)
        : base(logger)
        {
            //Empty constructor
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null)
                return;

            //Check for any invalid Hot Items(Bad status or Communication Exceptions).
            bool isInValidHotItems = Controller.IsInValidHotItemsExist();
            if (isInValidHotItems == true)
            {
                // All queued pages are cleared so the abort page is the only one that follows.
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("EntermAOutputLowTrim :: OnNext : Wizard is null.", LogType.FileOnly);
                    return;
                }
                Wizard.AddMethodPage("BadStatusAbortPage");
                callback();
                return;
            }

            DataItem maoFixedCurrent = Controller.GetItem("MAO_FIXED_CURRENT");
            // Without this item nothing is written and callback is never called, so the wizard
            // stays on this page.
            if (maoFixedCurrent == null)
            {
                _Log.Error("EntermAOutputLowTrim: OnNext: maoFixedCurrent control is Null.", LogType.FileOnly);
                return;
            }
            //Write fixed Current
            ItemValueCollection dataCollection = new ItemValueCollection();
            dataCollection.Add(new ItemValue("MAO_FIXED_CURRENT", maoFixedCurrent.UserValue));
            dataCollection.Add(new ItemValue("MAO_START_LO_TRM", 1));
            Controller.WriteAsync(new OperationContext { OperationMode = OperationMode.Online, Priority = Priorities.High },
                                    dataCollection, delegate(SOLRELIO.Client.WriteResponse writeResponse)
            {
                // If the page is gone, the callback is not invoked and nothing is queued.
                if (Controller == null || Wizard == null)
                    return;

                // A missing response returns without calling callback, leaving the wizard where it
                // is.
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error("EntermAOutputLowTrim :: OnNext: writeResponse  or writeResponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }

                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(string.Format("EntermAReading :: OnNext : Write is Failed : Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
                    Wizard.AddMethodPage("BadStatusAbortPage");
                }
                else
                {
                    // The page is removed before it is added, so the loop back to verification
                    // never queues it twice.
                    Wizard.RemovePage("VerifymAOutputPage");
                    //////////////////////Read after writing trim value
                    Controller.SetObject("MAOutput", 4);
                    Wizard.AddMethodPage("VerifymAOutputPage");
                }
                // This runs after either branch has queued its page, so the wizard loads it.
                callback();

            });
        }
    }
}
