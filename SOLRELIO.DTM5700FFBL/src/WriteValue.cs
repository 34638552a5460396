/*
 * Writes the user's edited hot items and then moves to SimulationMode_OnPage. OnNext stops with
 * BadStatusAbortPage if any hot item is invalid. Otherwise it disables the buttons and writes the
 * hot items when the controller is dirty. A failed or missing response routes to
 * BadStatusAbortPage. When nothing is dirty, it clears the page queue and goes straight to
 * SimulationMode_OnPage.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class WriteValue : MethodPage
    {
        public WriteValue(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Simply runs the base MethodPage entry.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
        }

        #region Overrides

        /// <summary>
        /// A null Controller or Wizard returns without callback, both before the write and inside
        /// its callback.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
            {
                return;
            }
            // True means an invalid hot item exists, and then nothing is written.
            bool valid = Controller.IsInValidHotItemsExist();
            if (valid)
            {
                Wizard.AddMethodPage("BadStatusAbortPage");
                callback();
                return;
            }
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            // With no edits there is nothing to write, and the else branch moves on.
            if (Controller.IsDirty)
            {
                Controller.WriteHotItemsAsync(Priorities.Normal, (writeResponse) =>
                {
                    if (Controller == null || Wizard == null)
                    {
                        _Log.Error("WriteValue :: OnNext: Returning Null");
                        return;
                    }
                    // Unlike the offset page, a null response here still advances to
                    // BadStatusAbortPage.
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("WriteValue :: OnNext: Returning Null");
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }
                    // On this path the page queue is not cleared before SimulationMode_OnPage is
                    // added.
                    Wizard.AddMethodPage("SimulationMode_OnPage");
                    callback();
                });
            }
            else
            {
                // Clears the queue so SimulationMode_OnPage is the only page left when nothing was
                // written.
                Wizard.RemoveAllPages();
                if (Wizard != null)
                {
                    Wizard.AddMethodPage("SimulationMode_OnPage");
                    callback();
                }
            }
        }
        #endregion

    }
}
