/*
 * Undoes a discrete output loop test. On entering the page it disables Next and Cancel, then
 * writes DO_FIX_STATE 0xff and DO_SIMULATE 0 to the device in one asynchronous offline write. The
 * write callback re-enables Cancel whatever the outcome. This is the page that DiscreteOutputEntry
 * registers through Wizard.AddAbortMethod.
 */
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Delegates;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class AbortDiscreteOutputloopTest : MethodPage
    {
        public AbortDiscreteOutputloopTest(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// The Enter.
        /// </summary>
        public override void Enter()
        {
            // With no controller nothing is written, and the buttons keep whatever state they
            // already had.
            if (Controller == null)
            {
                return;
            }

            // Disable action buttons
            Wizard.SetActionButtonState(MethodPageButtonState.NextDisabled);
            Wizard.SetActionButtonState(MethodPageButtonState.CancelDisabled);

            // Write simulate disabled
            ItemValueCollection itemValuesCollection = new ItemValueCollection();
            // 0xff is 255, the same fix-state value DiscreteOutputEntry writes for its 255 option.
            // Both items go in one collection, so a single WriteAsync call carries them.
            itemValuesCollection.Add(new ItemValue("DO_FIX_STATE", 0xff));
            itemValuesCollection.Add(new ItemValue("DO_SIMULATE", 0));
            Controller.WriteAsync(
                new OperationContext()
                {
                    OperationMode = OperationMode.Offline,
                    Priority = Priorities.Normal
                },
                itemValuesCollection, (writeResponse) =>
                {
                    // Every outcome ends by setting the Cancel state: a null response, an error
                    // status or success. Only the log line differs, so the user can always leave
                    // the page.
                    if ((null == writeResponse) || (null == writeResponse.ResultCollection))
                    {
                        _Log.Error("AbortDiscreteOutputloopTest: Enter: writeResponse is Null.");
                        Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                        return;
                    }

                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error(string.Format("AbortDiscreteOutputloopTest:Enter: Write is Failed : Response code : {0}", writeResponse.Status.Code));
                        Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                        return;
                    }
                    //Enable Cancel Button
                    Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                    return;
                });
        }
    }
}
