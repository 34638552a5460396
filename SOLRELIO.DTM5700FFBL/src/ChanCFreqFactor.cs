/*
 * Writes the frequency factor the user entered to the device and, on success, queues the rate
 * factor page. OnNext first aborts when the controller reports invalid hot items. It then disables
 * the widget and starts an online write whose callback picks the next page.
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
    public class ChanCFreqFactor : MethodPage
    {
         #region Constructors

        /// <summary>
        /// Construct a Frequency Factor Method
        /// </summary>
        /// <param name="logger"></param>
        public ChanCFreqFactor(ILogger logger) :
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

            // Any invalid hot item stops the method: queued pages are cleared, so the abort page
            // is the only one loaded.
            bool isInValidHotItemsExist = Controller.IsInValidHotItemsExist();
            if (isInValidHotItemsExist)
            {
                Wizard.RemoveAllPages();
                Wizard.AddMethodPage("AbortPage");
                callback.Invoke();
                return;
            }

            DataItem freqFactorItem = Controller.GetItem("FO_FRQ_FAC");
            if (freqFactorItem == null || freqFactorItem.UserValue == null)
            {
                _Log.Error("ChanCFreqFactor :: OnNext : freqFactorItem or  freqFactorItem.UserValue is Null.",
                LogType.FileOnly);
                return;
            }
            // Disabled before the write starts; nothing in this class turns it back on.
            Wizard.IsWidgetEnabled = false;
            ItemValueCollection itemValue = new ItemValueCollection();
            itemValue.Add(new ItemValue("FO_FRQ_FAC", freqFactorItem.UserValue));
            Controller.WriteAsync(new OperationContext()
            { Priority = Priorities.Normal, OperationMode = OperationMode.Online }, itemValue,
                (writeResponse) =>
                {
                    if (Controller == null || Wizard == null)
                        return;

                    // A missing response only logs; callback is not invoked, so the wizard doesn't
                    // move and the widget stays disabled.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("ChanCFreqFactor :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.",
                                   LogType.FileOnly);
                        return;
                    }
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error(string.Format("ChanCFreqFactor :: OnNext : Write is Failed, Response code : {0}",
                                                 writeResponse.Status.Code), LogType.FileOnly);
                        // Unlike the hot-item check, a write failure appends the abort page
                        // without clearing pages already queued.
                        Wizard.AddMethodPage("AbortPage");
                        callback.Invoke();
                        return;
                    }
                    // Reached only when the write returned a non-error status; RemoveAllPages is
                    // not called first here.
                    Wizard.AddMethodPage("RateFactorPage");
                    callback.Invoke();
                });
        }
        #endregion
    }
}
