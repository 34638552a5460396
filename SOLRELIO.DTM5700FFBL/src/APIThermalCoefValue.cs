/*
 * Validates the coefficient entered as PM_TEC and moves the wizard on to APITemperaturePage.
 * OnNext aborts on invalid hot items and parses PM_TEC's user value. The Six, TwentyFour and
 * FifityFour flags in the bindable item collection decide which of two ranges applies, and an
 * out-of-range value queues the matching validation page. When the controller is dirty the hot
 * items are written first and the check runs in the write callback; otherwise it runs at once.
 */
using System;
using System.Linq;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;

namespace SOLRELIO.DTM5700FFBL
{
    public class APIThermalCoefValue : MethodPage
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="APIThermalCoefValue"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public APIThermalCoefValue(ILogger logger) :
            base(logger)
        {
            _Log = logger;
        }
        #endregion Constructor

        #region MethodPage members
        /// <summary>
        /// This method executes when the current displayed UI screen 
        /// becomes visible
        /// </summary>
        public override void Enter()
        {
            // No device read happens here; Enter only runs the base page behaviour.
            base.Enter();
        }

        /// <summary>
        /// This method executes when the Next button is clicked 
        /// on the currently displayed UI screen.
        /// </summary>
        /// <param name="callback">Call back method</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if ((Controller == null) || (Controller.Device == null))
            {
                _Log.Error("APIThermalCoefValue :: OnNext : Verification value is NULL");
                return;
            }

            if (Wizard == null)
            {
                _Log.Error("APIThermalCoefValue::OnNext(): Wizard is null.");
                return;
            }

            //Disabling Next button
            Wizard.SetActionButtonState(MethodPageButtonState.Back);

            // Invalid hot items send the wizard to BadStatusAbortPage before the coefficient is
            // looked at.
            bool isBad = Controller.IsInValidHotItemsExist();

            if (isBad)
            {
                Wizard.AddMethodPage("BadStatusAbortPage");
                callback();
                return;
            }

            // A missing PM_TEC item, a null user value or text that does not parse as double each
            // return without callback, leaving the wizard on this page.
            DataItem tec = Controller.GetItem("PM_TEC");
            if (tec == null)
            {
                return;
            }
            if (tec.UserValue == null)
            {
                return;
            }
            double thermalCoefficient;
            bool isValidValue = double.TryParse(tec.UserValue.ToString(), out thermalCoefficient);
            if (!isValidValue)
            {
                return;
            }
            ItemValueCollection itemValueCollection = new ItemValueCollection();
            itemValueCollection.Add(new ItemValue("PM_TEC", tec));
            // With dirty items validation happens only after they are written, so an out-of-range
            // coefficient has already been sent to the device.
            if (Controller.IsDirty)
            {
                // Pending hot items are sent at low priority; the already parsed
                // thermalCoefficient is used inside the callback.
                Controller.WriteHotItemsAsync(Priorities.Low, delegate (WriteResponse writeCompleted)
                {
                    if ((Controller == null) || (Controller.Device == null) || (Wizard == null))
                    {
                        _Log.Error("APIThermalCoefValue :: OnNext : Verification value is NULL", LogType.ConsoleFile);
                        return;
                    }
                    // A null response or result collection is treated as a failure and leads to
                    // BadStatusAbortPage.
                    if ((writeCompleted == null) || (writeCompleted.ResultCollection == null))
                    {
                        _Log.Error("APIThermalCoefValue :: OnNext : Verification value is NULL", LogType.ConsoleFile);
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }

                    DataItemCollection dataItemCollection = Controller.BindableItemCollection;

                    if (dataItemCollection == null)
                    {
                        _Log.Error("APIThermalCoefValue :: OnNext : Verification value is NULL", LogType.ConsoleFile);
                        return;
                    }

                    // On a write error, HandleErrorWarningMessages processes the response and a
                    // true result is logged; callback is not run, so the wizard stays here.
                    if (StatusCode.IsError(writeCompleted.Status))
                    {
                        if (Controller.HandleErrorWarningMessages(writeCompleted))
                        {
                            _Log.Error("APIThermalCoefValue :: APIEnterValue : Write Value failed");
                        }
                        return;
                    }

                    // Convert.ToBoolean treats a null UserValue as false, so a flag counts only
                    // when present and set. Six or TwentyFour share the 0.0002695 to 0.0009305
                    // range: 0.0005 passes, 0.001 fails.
                    if ((dataItemCollection.Contains("Six") && Convert.ToBoolean(dataItemCollection["Six"].UserValue)) ||
                       ((dataItemCollection.Contains("TwentyFour") && Convert.ToBoolean(dataItemCollection["TwentyFour"].UserValue))))
                    {
                        if (thermalCoefficient < 0.0002695 || thermalCoefficient > 0.0009305)
                        {
                            Wizard.AddMethodPage("APIThermalValidationdegFPage");
                            callback();
                            return;
                        }
                        else
                        {
                            if (Wizard == null)
                            {
                                _Log.Error("APIThermalCoefValue :: OnNext : Wizard is NULL", LogType.ConsoleFile);
                            }
                            // An accepted value removes APIThermalValidationdegFPage from the
                            // wizard before APITemperaturePage is queued.
                            Wizard.RemovePage("APIThermalValidationdegFPage");
                            Wizard.AddMethodPage("APITemperaturePage");
                            callback();
                            return;
                        }
                    }
                    else if ((dataItemCollection.Contains("FifityFour") && Convert.ToBoolean(dataItemCollection["FifityFour"].UserValue)))
                    {
                        if (thermalCoefficient < 0.000485 || thermalCoefficient > 0.001675)
                        {
                            Wizard.AddMethodPage("APIThermalValidationNotdegFPage");
                            callback();
                            return;
                        }
                        else if (Wizard != null)
                        {
                            Wizard.RemovePage("APIThermalValidationNotdegFPage");
                            Wizard.AddMethodPage("APITemperaturePage");
                            callback();
                            return;
                        }
                    }
                    else
                    {
                        // No flag set means no range check: a good write sets Finish and runs
                        // callback without queuing a page, an error status goes to
                        // HandleErrorWarningMessages, and any other status replaces the pages with
                        // BadStatusAbortPage.
                        if ((writeCompleted != null) && StatusCode.IsGood(writeCompleted.Status))
                        {
                            _Log.Info("APIThermalCoefValue :: APIEnterValue : Write Value Successful", LogType.ConsoleFile);
                            Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                            callback();
                            return;
                        }
                        else if ((writeCompleted != null) && StatusCode.IsError(writeCompleted.Status))
                        {
                            bool isWarningError = Controller.HandleErrorWarningMessages(writeCompleted);
                            if (isWarningError)
                            {
                                _Log.Error("APIThermalCoefValue :: APIEnterValue : Write Value failed");
                                return;
                            }
                        }
                        else
                        {
                            Wizard.RemoveAllPages();
                            if (Wizard != null)
                            {
                                Wizard.AddMethodPage("BadStatusAbortPage");
                                callback();
                                return;
                            }
                        }
                    }
                });
                return;
            }
            // With nothing dirty no write happens, but the coefficient is still checked against
            // the range of the selected option before the wizard goes to the temperature page.
            DataItemCollection tables = Controller.BindableItemCollection;
            // When tables is null or no flag is set, both checks are skipped and the value is
            // accepted as is. Unlike the write path, an accepted value does not remove an earlier
            // validation page.
            if (tables != null && ((tables.Contains("Six") && Convert.ToBoolean(tables["Six"].UserValue)) ||
               (tables.Contains("TwentyFour") && Convert.ToBoolean(tables["TwentyFour"].UserValue))))
            {
                if (thermalCoefficient < 0.0002695 || thermalCoefficient > 0.0009305)
                {
                    Wizard.AddMethodPage("APIThermalValidationdegFPage");
                    callback();
                    return;
                }
            }
            else if (tables != null && tables.Contains("FifityFour") && Convert.ToBoolean(tables["FifityFour"].UserValue))
            {
                if (thermalCoefficient < 0.000485 || thermalCoefficient > 0.001675)
                {
                    Wizard.AddMethodPage("APIThermalValidationNotdegFPage");
                    callback();
                    return;
                }
            }
            // Finish is set before APITemperaturePage is queued and loaded.
            Wizard.SetActionButtonState(MethodPageButtonState.Finish);
            Wizard.AddMethodPage("APITemperaturePage");
            callback();
        }
        #endregion MethodPage Members
    }
}
