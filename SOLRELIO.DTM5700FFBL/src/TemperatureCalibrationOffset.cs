/*
 * Offset step of temperature calibration. OnNext first rejects invalid hot items by clearing the
 * page queue and queuing OffsetBadStatusPage. Otherwise it removes any leftover
 * OffsetBadStatusPage and disables the widget. It writes the hot items only when the controller is
 * dirty. When the write succeeds, or when there is nothing to write, it leaves
 * TemperatureSlopePage as the only queued page and invokes the callback.
 */
using SOLRELIO.Delegates;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Core;

namespace SOLRELIO.DTM5700FFBL
{
    public class TemperatureCalibrationOffset : MethodPage
    {
        public TemperatureCalibrationOffset(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Returns without callback when Controller is null. A null response or result collection
        /// inside the write callback also only logs and returns.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }
            // True means at least one hot item holds an invalid value, and then nothing is
            // written.
            bool valid = Controller.IsInValidHotItemsExist();
            if (valid)
            {
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("TemperatureCalibrationOffset :: OnNext : Wizard is null.");
                    return;
                }
                Wizard.AddMethodPage(TemperatureCalibrationPageName.OffsetBadStatusPage.ToString());
                callback();
                return;
            }
            // Clears an OffsetBadStatusPage queued on an earlier attempt, so a valid retry does
            // not pass through it.
            Wizard.RemovePage(TemperatureCalibrationPageName.OffsetBadStatusPage.ToString());
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
            Wizard.IsWidgetEnabled = false;
            // A controller that is not dirty has no edits to send and goes directly to the slope
            // page.
            if (Controller.IsDirty)
            {
                // Writes only the hot items at normal priority. The callback re-checks Controller,
                // Device and Wizard because it runs after the write.
                Controller.WriteHotItemsAsync(Priorities.Normal, (writeResponse) =>
                {
                    if (Controller == null || Controller.Device == null || Wizard == null)
                    {
                        return;
                    }
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("TemperatureCalibrationOffset :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.");
                        return;
                    }
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error(string.Format("TemperatureCalibrationOffset :: OnNext : Write is Failed, Response code : {0}",
                                                 writeResponse.Status.Code));
                        // On a write error the queue is not cleared, so OffsetBadStatusPage is
                        // added after any pages already queued.
                        Wizard.AddMethodPage(TemperatureCalibrationPageName.OffsetBadStatusPage.ToString());
                        callback();
                        return;
                    }

                    // Clearing first leaves TemperatureSlopePage as the only queued page.
                    Wizard.RemoveAllPages();
                    if (Wizard != null)
                    {
                        Wizard.AddMethodPage(TemperatureCalibrationPageName.TemperatureSlopePage.ToString());
                        callback();
                    }
                });
            }
            else
            {
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("TemperatureCalibrationOffset :: OnNext : Wizard is null.");
                    return;
                }
                Wizard.AddMethodPage(TemperatureCalibrationPageName.TemperatureSlopePage.ToString());
                callback();
            }
        }
    }
}
