/*
 * Writes the chosen frequency output scaling method to the device and then routes the wizard to
 * the page that asks for that method's factor. OnNext parses the selection to an integer before
 * writing, so an unreadable value stops the step with only a log entry; the write itself sends the
 * raw user value. The route is decided in the write callback and runs only when no ProcessAbort
 * object is stored on the controller.
 */
using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Delegates;

namespace SOLRELIO.DTM5700FFBL
{
    public class ChanCChooseFreOutScaling : MethodPage
    {
        #region constructer
        ///<summary>
        /// Construct a Choose Frequency Output Scaling Method
        /// </summary>
        /// <param name="logger"></param>
        public ChanCChooseFreOutScaling(ILogger logger) :
            base(logger)
        {

        }
        #endregion

        #region MethodPage Overrides

        /// <summary>
        /// on click of next
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
                return;
         
            // The user's pending choice, not the device value, is what gets written and routed on.
            DataItem freqOutputItem = Controller.GetItem("FO_SCALING_METHOD");
            if (freqOutputItem == null || freqOutputItem.UserValue == null)
            {
                _Log.Error("ChanCChooseFreOutScaling :: OnNext : freqOutputItem or  freqOutputItem.UserValue is Null.",
                LogType.FileOnly);
                return;
            }
            int freqOutVal;
            // Parsed here, before the write, so the closure below can branch on freqOutVal; for
            // example a user value of "1" gives 1.
            if (!int.TryParse(freqOutputItem.UserValue.ToString(),out freqOutVal))
            {
                _Log.Error("ChanCChooseFreOutScaling :: OnNext : Failed to convert the object freqOutputItem.UserValue",
                LogType.FileOnly);
                return;
            }
            ItemValueCollection itemValue = new ItemValueCollection();
            itemValue.Add(new ItemValue("FO_SCALING_METHOD", freqOutputItem.UserValue));
            // Online write at normal priority; the page choice below is made only inside this
            // response callback, using the freqOutVal parsed above.
            Controller.WriteAsync(new OperationContext()
                {Priority = Priorities.Normal, OperationMode = OperationMode.Online}, itemValue,
                (writeResponse) =>
                {
                    if (Controller == null || Wizard == null)
                        return;

                    // A missing response returns without calling callback, so no next page is
                    // loaded on this path.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("ChanCChooseFreOutScaling :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.",
                                   LogType.FileOnly);
                        return;
                    }
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error(string.Format("ChanCChooseFreOutScaling :: OnNext : Write is Failed, Response code : {0}",
                                                 writeResponse.Status.Code), LogType.FileOnly);
                        // The abort page is appended without clearing the wizard's queued pages
                        // first.
                        Wizard.AddMethodPage("AbortPage");
                        callback.Invoke();
                        return;
                    }

                    object isAbort = Controller.GetObject("ProcessAbort");
                    // When ProcessAbort is set, callback is never invoked and the wizard stays on
                    // this page.
                    if (isAbort == null)
                    {
                        Wizard.RemoveAllPages();
                        // Routing: 0 goes to FrequencyFactorPage, 1 to EnterPulseperUnitPage, and
                        // any other number, such as 2 or -1, to EnterUnitsperPulsePage.
                        if (freqOutVal == 0)
                        {
                            Wizard.AddMethodPage("FrequencyFactorPage");
                            callback.Invoke();
                        }
                        else if (freqOutVal==1)
                        {
                            Wizard.AddMethodPage("EnterPulseperUnitPage");
                            callback.Invoke();
                        }
                        else
                        {
                            Wizard.AddMethodPage("EnterUnitsperPulsePage");
                            callback.Invoke();
                        }                        
                    }
                });
        }
        #endregion
    }
}
