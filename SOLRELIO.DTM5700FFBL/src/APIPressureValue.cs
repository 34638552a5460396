/*
 * Takes a reference pressure from the user and then returns the block to auto mode. Enter reads
 * PM_REF_PRESSURE and PRESSURE_UNITS, copies the results into the controller's data items and
 * keeps the unit code in value for OnNext. OnNext checks for invalid hot items, parses the
 * pressure and, for unit code 1141, limits it to 0 to 1500. It then writes pending edits when the
 * controller is dirty and uses ChangeBlockModeStatus to request auto mode before queuing the next
 * page and running callback.
 */
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;

namespace SOLRELIO.DTM5700FFBL
{
    public class APIPressureValue : MethodPage
    {
        /// <summary>
        /// Used only to build ChangeBlockModeStatus; logging in this page goes through _Log.
        /// </summary>
        private ILogger _Logger;
        /// <summary>
        /// Unit code from PRESSURE_UNITS, set in Enter's read callback; until that read parses a
        /// code it is 0 and the 1141 range check in OnNext does not apply.
        /// </summary>
        private ushort value;
        public APIPressureValue(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }
        /// <summary>
        /// Unlike APIPressureReEnterValue, Enter does not disable Next before the read; the buttons
        /// change only when the read succeeds.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null)
                return;

            if (Wizard == null)
            {
                _Log.Error("APIPressureValue::Enter(): Wizard is null.");
                return;
            }

            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("PM_REF_PRESSURE"));
            itemCollection.Add(new Item("PRESSURE_UNITS"));

            // The read completes later, so the callback re-checks Controller and Wizard before
            // touching them; any failed check leaves the buttons as they were.
            Controller.ReadAsync(new OperationContext(), itemCollection, delegate (ReadResponse readResponse)
            {
                if (Controller == null || Controller.Device == null || readResponse == null || readResponse.ResultCollection == null)
                {
                    return;
                }

                if ((Controller == null) || (Wizard == null))
                {
                    return;
                }
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    return;
                }
                if (StatusCode.IsError(readResponse.Status))
                {
                    return;
                }
                if ((readResponse.ResultCollection["PM_REF_PRESSURE"].Value == null) || (readResponse.ResultCollection["PRESSURE_UNITS"].Value == null))
                {
                    return;
                }
                // Non-numeric units text fails the parse, resets value to 0 and skips copying and
                // unlocking.
                if (ushort.TryParse(readResponse.ResultCollection["PRESSURE_UNITS"].Value.ToString(), out value))
                {
                    foreach (ItemValueResult itemValue in readResponse.ResultCollection)
                    {
                        if ((itemValue != null) && (Controller != null))
                        {
                            DataItem dataItem = Controller.GetItem(itemValue.Name);
                            if (dataItem != null)
                            {
                                // Each result is copied into the data item of the same name; names
                                // with no data item are skipped.
                                dataItem.SetDeviceValue(itemValue);
                            }
                        }
                    }
                    Wizard.IsWidgetEnabled = true;
                    Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                }
            });

        }
        /// <summary>
        /// Each early return before a page is queued leaves the wizard on this page, because
        /// callback is not run.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if ((Controller == null) || (Controller.Device == null))
            {
                _Log.Error("APIPressureValue :: OnNext : Verification value is NULL");
                return;
            }

            if (Wizard == null)
            {
                _Log.Error("APIPressureValue::OnNext(): Wizard is null.");
                return;
            }

            //Disabling Next button
            Wizard.SetActionButtonState(MethodPageButtonState.Back);

            // Invalid hot items end the method at BadStatusAbortPage without a write.
            bool isBad = Controller.IsInValidHotItemsExist();

            if (isBad)
            {
                Wizard.AddMethodPage("BadStatusAbortPage");
                callback();
                return;
            }

            DataItem refPressure = Controller.GetItem("PM_REF_PRESSURE");
            if (refPressure == null)
            {
                return;
            }
            if (refPressure.UserValue == null)
            {
                return;
            }
            double refpressure;
            // The pressure comes from UserValue as text; a missing item, null value or unparsable
            // text returns silently.
            bool check = double.TryParse(refPressure.UserValue.ToString(), out refpressure);
            if (!check)
            {
                return;
            }

            // Example with unit code 1141: -5 is below 0, so the hot items are cleared and the
            // pages are replaced by APIpressureValidationPage; 1500 passes. Any other unit code
            // skips this check.
            if (value == 1141)
            {
                if (refpressure < 0 || refpressure > 1500)
                {
                    Controller.ClearAllHotItems();
                    Wizard.RemoveAllPages();
                    if (Wizard == null)
                    {
                        _Log.Error("APIEnterValue :: OnNext : Wizard is null.");
                        return;
                    }
                    Wizard.AddMethodPage("APIpressureValidationPage");
                    callback();
                    return;
                }
            }
            // Dirty controller: hot items are written first and the remaining steps run in the
            // write callback; the return after it stops the non-dirty path.
            if (Controller.IsDirty)
            {
                Controller.WriteHotItemsAsync(Priorities.Low, delegate (WriteResponse writeCompleted)
                {
                    if (Controller == null || Controller.Device == null || Wizard == null)
                    {
                        _Log.Error("APIPressureValue :: OnNext : Verification value is NULL", LogType.ConsoleFile);
                        return;
                    }
                    ChangeBlockModeStatus ch = new ChangeBlockModeStatus(Controller, _Logger);
                    var ablocmode = Controller.GetObject("blockmodeVal");

                    DataItemCollection dataItemCollection = Controller.BindableItemCollection;

                    if (dataItemCollection == null)
                    {
                        _Log.Error("APIRefferalmethod :: OnNext : Verification value is NULL", LogType.ConsoleFile);
                        return;
                    }
                    // A write error adds BadStatusAbortPage without first removing the other
                    // queued pages.
                    if (StatusCode.IsError(writeCompleted.Status))
                    {
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }
                    // No blockmodeVal object means no mode change is attempted, so all pages are
                    // replaced by MethodCompletePage.
                    if (ablocmode == null)
                    {
                        Wizard.RemoveAllPages();
                        if (Wizard == null)
                        {
                            _Log.Error("APIEnterValue :: OnNext : Wizard is null.");
                            return;
                        }
                        Wizard.AddMethodPage("MethodCompletePage");
                        callback();
                        return;
                    }
                    // The entry layout is hidden and the auto layout shown while waiting for the
                    // mode change.
                    HideOrShowControl("pressureLayout", false);
                    HideOrShowControl("AutoLayout", true);

                    if (ch != null)
                    {
                        // The switch uses the target and actual parameter descriptions from
                        // DeviceBlockConfigParam; its boolean result chooses MethodCompletePage or
                        // NotAbleToSetAutoPage.
                        ch.ChangeToAutoServiceMode(delegate (bool resultCallback)
                        {
                            if (resultCallback)
                            {
                                Wizard.AddMethodPage("MethodCompletePage");
                                callback();
                            }
                            else
                            {
                                Wizard.AddMethodPage("NotAbleToSetAutoPage");
                                callback();
                            }
                        }, DeviceBlockConfigParam.PMTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.PMTBActualParam.GetEnumDescription().ToString());
                    }
                    return;

                });
                return;
            }

            // Nothing pending to write: the same block-mode check and auto request run directly.
            Wizard.SetActionButtonState(MethodPageButtonState.Back);

            ChangeBlockModeStatus changeBlockMode = new ChangeBlockModeStatus(Controller, _Logger);
            object blockMode = Controller.GetObject("blockmodeVal");

            if (blockMode == null)
            {
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("APIEnterValue :: OnNext : Wizard is null.");
                    return;
                }
                Wizard.AddMethodPage("MethodCompletePage");
                callback();
                return;
            }
            // Next is disabled while the auto request is outstanding.
            Wizard.SetActionButtonState(MethodPageButtonState.NextDisabled);
            HideOrShowControl("pressureLayout", false);
            HideOrShowControl("AutoLayout", true);

            if (changeBlockMode != null)
            {
                changeBlockMode.ChangeToAutoServiceMode(delegate (bool resultCallback)
                {
                    if (resultCallback)
                    {
                        Wizard.AddMethodPage("MethodCompletePage");
                        callback();
                    }
                    else
                    {
                        Wizard.AddMethodPage("NotAbleToSetAutoPage");
                        callback();
                    }
                }, DeviceBlockConfigParam.PMTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.PMTBActualParam.GetEnumDescription().ToString());
            }

        }
        /// <summary>
        /// Sets the visibility of a named control; does nothing unless it exists.
        /// </summary>
        void HideOrShowControl(string name, bool status)
        {
            IControl control = Controller.GetControl(name);

            if (control != null)
            {
                IControl stackLayout = control;
                if (stackLayout != null)
                {
                    stackLayout.Visible = status;
                }

            }
        }
    }
}
