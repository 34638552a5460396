/*
 * Runs one step of the discrete output loop test by forcing the output to the selected fix state.
 * Enter enables the widgets and Next, registers AbortDiscreteOutputloopTest as the abort method
 * and removes any queued result page. OnNext maps the selected item to the fix-state string "0",
 * "1" or "255". WriteDiscreteOutput sends that string with DO_SIMULATE 1 in one offline write. The
 * write callback queues the result page, the exit page or BadStatusAbortPage, then calls the
 * stored load-next callback.
 */
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class DiscreteOutputEntry : MethodPage
    {
        #region Private Members
        /// <summary>
        /// Holds the load-next callback from OnNext so the write callback in WriteDiscreteOutput
        /// can continue the wizard. It is replaced on every Next press.
        /// </summary>
        private LoadNextCallback _callback;
        ILogger _Logger;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DiscreteOutputEntry"/> class.
        /// </summary>         
        /// <param name="logger">The <see cref="ILogger"/>.</param>
        public DiscreteOutputEntry(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }
        #endregion

        public override void Enter()
        {
            if (Controller == null)
            {
                return;
            }

            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
            // The abort page registered here is the one that writes DO_FIX_STATE 0xff and
            // DO_SIMULATE 0.
            Wizard.AddAbortMethod(DTM5700FFBLPages.AbortDiscreteOutputloopTest.ToString(), true);
            // A result page queued in an earlier pass is removed here. The write callback adds it
            // again only for the "0" and "1" options.
            Wizard.RemovePage(DTM5700FFBLPages.DiscreteOutputResultPage.ToString());
        }

        /// <summary>
        /// The OnNext.
        /// </summary>
        /// <param name="callback">The <see cref="LoadNextCallback"/>.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            _callback = callback;
            int index = selectDiscreteOutput();
            // The switch matches the int from selectDiscreteOutput against 1, 2 and 3. Any other
            // value makes no write, so _callback is stored but not invoked here and the wizard
            // stays on this page.
            switch (index)
            {
                case 1:
                    // 2. Write Set fixed state and state value 0
                    WriteDiscreteOutput("0");
                    break;
                case 2:
                    // 2. Write Set fixed state and state value 1
                    WriteDiscreteOutput("1");
                    break;
                case 3:
                    // 2. Write unfix state value  255
                    WriteDiscreteOutput("255");
                    break;
            }
        }

        #region Private Methods

        /// Invoked to write to the device
        private void WriteDiscreteOutput(string fixStateVal)
        {
            // Callers here always pass a literal, so this guard only matters for a new caller
            // passing null or "".
            if (string.IsNullOrEmpty(fixStateVal))
            {
                _Log.Error("DiscreteOutputEntry :: WriteDiscreteOutput : fixStateVal string is Null");
                return;
            }
            // The widgets stay disabled until the page is entered again, where Enter turns them
            // back on.
            Wizard.IsWidgetEnabled = false;
            ItemValueCollection itemValuesCollection = new ItemValueCollection();
            itemValuesCollection.Add(new ItemValue("DO_FIX_STATE", fixStateVal));
            // The fix state and DO_SIMULATE 1 travel in the same collection, so one write carries
            // both values.
            itemValuesCollection.Add(new ItemValue("DO_SIMULATE", 1));

            Controller.WriteAsync(
                new OperationContext()
                {
                    OperationMode = OperationMode.Offline,
                    Priority = Priorities.Normal
                },
                itemValuesCollection, (writeResponse) =>
                {
                    // If the controller, wizard or response is gone, the callback returns without
                    // adding a page or invoking _callback, so the wizard does not advance.
                    if ((null == Controller) || (null == Wizard))
                    {
                        return;
                    }

                    if ((null == writeResponse) || (null == writeResponse.ResultCollection))
                    {
                        _Log.Error("DiscreteOutputEntry:  Enter: writeResponse or writeResponse.ResultCollection is Null.");
                        return;
                    }

                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error(string.Format("DiscreteOutputEntry:OnNext: Write is Failed : Response code : {0}", writeResponse.Status.Code));
                        // On an error status the abort page is queued. Like success, this path
                        // falls through to the _callback call below.
                        Wizard.AddMethodPage(DTM5700FFBLPages.BadStatusAbortPage.ToString());
                    }
                    else
                    {
                        // Only the "255" option leaves the loop through the exit page. "0" and "1"
                        // go to the result page.
                        if (fixStateVal == "255")
                        {
                            Wizard.AddMethodPage(DTM5700FFBLPages.DiscreteOutputExitPage.ToString());
                        }
                        else
                        {
                            Wizard.AddMethodPage(DTM5700FFBLPages.DiscreteOutputResultPage.ToString());
                        }
                    }
                    _callback.Invoke();
                    return;

                });
        }

        /// <summary>
        /// Returns the enum value for the first selected item: rdbLow if its user value reads
        /// "True", otherwise rdbHigh if it does.
        /// </summary>
        private int selectDiscreteOutput()
        {
            DataItem item = null;
            item = Controller.GetItem("rdbLow");
            if (item != null)
            {
                if (item.UserValue != null)
                {
                    if (item.UserValue.ToString() == "True")
                    {
                        return (int)DiscreteOutputSimulationOption.DisableLow;
                    }
                }
            }

            item = Controller.GetItem("rdbHigh");
            if (item != null)
            {
                if (item.UserValue != null)
                {
                    if (item.UserValue.ToString() == "True")
                    {
                        return (int)DiscreteOutputSimulationOption.EnableHigh;
                    }
                }
            }
            // DisableHigh is the fallback when neither item is selected, or when both items are
            // missing.
            return (int)DiscreteOutputSimulationOption.DisableHigh;
        }
        #endregion
    }
}
