/*
 * Writes the units-per-pulse value the user entered back to the device, then moves the wizard to
 * an abort or success page. OnNext first checks the controller for invalid hot items and, if there
 * are any, replaces the remaining pages with "AbortPage" without writing. Otherwise it takes the
 * UserValue of FO_UNITS_PER_PULSE, disables the widget and starts one online asynchronous write of
 * that item. The write callback picks the next page from the overall write status and the
 * "ProcessAbort" object stored on the controller. The wizard only advances when callback is
 * invoked, and several early returns leave it on this page.
 */
using System.Windows.Automation;
using System.Windows.Controls;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class InputsOutputsChanCUnitsPerPulse : MethodPage
    {
        #region public methods

        public InputsOutputsChanCUnitsPerPulse(ILogger logger)
            : base(logger)
        {

        }

        /// <summary>
        /// Returning without invoking callback leaves the wizard on this page.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }

            // Invalid hot items end the method before anything is written to the device.
            var isError = Controller.IsInValidHotItemsExist();

            if (isError)
            {
                // Clearing the queued pages first makes "AbortPage" the only page that follows.
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("InputsOutputsChanCPulsePerUnits :: OnNext : Wizard is null.");
                    return;
                }

                Wizard.AddMethodPage("AbortPage");
                callback.Invoke();
                return;
            }

            // The value written is the user-edited UserValue, not the value last read from the
            // device.
            var pulsesPerUnitItem = Controller.GetItem("FO_UNITS_PER_PULSE");

            // This return comes before the widget is disabled, so the page stays editable, but the
            // wizard does not advance.
            if (pulsesPerUnitItem == null || pulsesPerUnitItem.UserValue == null)
            {
                _Log.Error("InputsOutputsChanCUnitsPerPulse :: OnNext : pulsesPerUnitItem or  pulsesPerUnitItem.UserValue is Null.");
                return;
            }

            // Disabled before the write so the value cannot be changed while it is in flight;
            // nothing in this method turns the widget back on.
            Wizard.IsWidgetEnabled = false;

            var writeCollection = new ItemValueCollection
                {
                    new ItemValue("FO_UNITS_PER_PULSE", pulsesPerUnitItem.UserValue)
                };

            // The write carries a single item at normal priority in online mode, so it goes to the
            // device itself.
            Controller.WriteAsync(new OperationContext
                                                          {
                                                              Priority = Priorities.Normal,
                                                              OperationMode = OperationMode.Online
                                                          }, writeCollection, writeResponse =>
                                                                                  {
                                                                                      // The page may be torn down while the write is
                                                                                      // pending; stop without touching it.
                                                                                      if (Controller == null || Wizard == null)
                                                                                      {
                                                                                     
                                                                                          return;
                                                                                      }

                                                                                      // A missing response ends here without navigation,
                                                                                      // and the widget stays disabled.
                                                                                      if (writeResponse == null || writeResponse.ResultCollection == null)
                                                                                      {
                                                                                          _Log.Error("InputsOutputsChanCUnitsPerPulse :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.");
                                                                                          return;
                                                                                      }

                                                                                      // Only the overall response status is checked, not
                                                                                      // the status of the single item.
                                                                                      if (StatusCode.IsError(writeResponse.Status))
                                                                                      {
                                                                                          _Log.Error(string.Format("InputsOutputsChanCUnitsPerPulse :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code));
                                                                                          Wizard.AddMethodPage("AbortPage");
                                                                                          callback.Invoke();
                                                                                          return;
                                                                                      }

                                                                                      // Success is shown only when no "ProcessAbort"
                                                                                      // object is stored; if one is present, no page is
                                                                                      // added and callback is not invoked.
                                                                                      object ProcessAbort = Controller.GetObject("ProcessAbort");
                                                                                      if (ProcessAbort == null)
                                                                                      {
                                                                                          Wizard.RemoveAllPages();
                                                                                          if (Wizard != null)
                                                                                          {
                                                                                              Wizard.AddMethodPage("ConfigurationSuccessful");
                                                                                              callback.Invoke();
                                                                                          }
                                                                                      }


                                                                                  });
        }

        #endregion
    }
}
