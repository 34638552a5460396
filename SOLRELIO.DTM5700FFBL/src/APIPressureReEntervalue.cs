/*
 * Lets the user re-enter a reference pressure and then puts the block back into auto mode. Enter
 * reads PM_REF_PRESSURE and PRESSURE_UNITS from the device, copies them into the controller's
 * matching data items and stores the unit code in value, which OnNext later uses to decide whether
 * to range-check the pressure. OnNext stops on invalid hot items, range-checks the pressure,
 * writes pending edits if the controller is dirty, and then, when a blockmodeVal object exists,
 * asks ChangeBlockModeStatus to switch to auto before queuing the completion or failure page and
 * running callback.
 */
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using System.Windows;

namespace SOLRELIO.DTM5700FFBL
{
    public class APIPressureReEnterValue : MethodPage
    {
        /// <summary>
        /// Handed to ChangeBlockModeStatus; the page's own errors go through the inherited _Log
        /// instead.
        /// </summary>
        private ILogger _Logger;
        /// <summary>
        /// Unit code parsed from PRESSURE_UNITS in Enter's read callback. It stays 0 until that
        /// read succeeds, so if Next is pressed earlier the 1141 range check in OnNext is skipped;
        /// a failed parse also resets it to 0.
        /// </summary>
        private ushort value;
        public APIPressureReEnterValue(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }
        public override void Enter()
        {
            if (Controller == null)
                return;

            if (Wizard == null)
            {
                _Log.Error("APIPressureReEnterValue::Enter(): Wizard is null.");
                return;
            }
            // Next stays disabled until the read below succeeds; if any check in the callback
            // fails, the page stays locked.
            Wizard.SetActionButtonState(MethodPageButtonState.NextDisabled);

            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("PM_REF_PRESSURE"));
            itemCollection.Add(new Item("PRESSURE_UNITS"));

            // The callback runs after the read completes, possibly after the page was left, so
            // Controller and Wizard are checked again inside it.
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
                // Both values must be present before anything is copied or the page is unlocked.
                if ((readResponse.ResultCollection["PM_REF_PRESSURE"].Value == null) || (readResponse.ResultCollection["PRESSURE_UNITS"].Value == null))
                {
                    return;
                }
                // Example: a units value of 1141 parses and is kept in value; text that is not a
                // number in ushort range fails, nothing is copied and Next stays disabled.
                if (ushort.TryParse(readResponse.ResultCollection["PRESSURE_UNITS"].Value.ToString(), out value))
                {
                    foreach (ItemValueResult itemValue in readResponse.ResultCollection)
                    {
                        if ((itemValue != null) && (Controller != null))
                        {
                            DataItem dataItem = Controller.GetItem(itemValue.Name);
                            if (dataItem != null)
                            {
                                // Copies each read result into the controller's data item of the
                                // same name; results with no matching item are skipped.
                                dataItem.SetDeviceValue(itemValue);
                            }
                        }
                    }
                    // Only a fully successful read enables the widget and switches the buttons to
                    // Finish.
                    Wizard.IsWidgetEnabled = true;
                    Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                }
            });
        }
        /// <summary>
        /// Sequence: abort on invalid hot items, parse and range-check the reference pressure,
        /// write pending edits if dirty, then change the block to auto. Each missing or unparsable
        /// input returns early without running callback, so the wizard stays on this page.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if ((Controller == null) || (Controller.Device == null))
            {
                _Log.Error("APIPressureReEnterValue :: OnNext : Verification value is NULL");
                return;
            }

            if (Wizard == null)
            {
                _Log.Error("APIPressureReEnterValue::OnNext(): Wizard is null.");
                return;
            }

            //Disabling Next button
            Wizard.SetActionButtonState(MethodPageButtonState.Back);

            // Any hot item in an invalid state sends the wizard to BadStatusAbortPage before
            // anything is written.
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
            bool check = double.TryParse(refPressure.UserValue.ToString(), out refpressure);
            if (!check)
            {
                return;
            }

            // The range check applies only when the unit code read in Enter is 1141. Example: 1600
            // is out of range, so pending edits are cleared and all pages are replaced by
            // APIpressureValidationPage; 0, 750 and 1500 all pass.
            if (value == 1141)
            {
                if (refpressure < 0 || refpressure > 1500)
                {
                    // Discarding the hot items keeps the rejected pressure from being written on a
                    // later Next.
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
            // With pending edits the rest of the flow continues inside the write callback; the
            // return after the call keeps the non-dirty path below from also running.
            if (Controller.IsDirty)
            {
                Controller.WriteHotItemsAsync(Priorities.Low, delegate (WriteResponse writeCompleted)
                {
                    if (Controller == null || Controller.Device == null || Wizard == null)
                    {
                        _Log.Error("APIPressureReEnterValue :: OnNext : Verification value is NULL", LogType.ConsoleFile);
                        return;
                    }
                    ChangeBlockModeStatus ch = new ChangeBlockModeStatus(Controller, _Logger);
                    var ablocmode = Controller.GetObject("blockmodeVal");

                    DataItemCollection dataItemCollection = Controller.BindableItemCollection;

                    if (dataItemCollection == null)
                    {
                        _Log.Error("APIPressureReEnterValue :: OnNext : Verification value is NULL", LogType.ConsoleFile);
                        return;
                    }
                    // A failed write replaces every queued page with BadStatusAbortPage.
                    if (StatusCode.IsError(writeCompleted.Status))
                    {
                        Wizard.RemoveAllPages();
                        if (Wizard != null)
                        {
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback();
                        }
                        return;
                    }
                    // Without a blockmodeVal object no mode change is attempted and the wizard
                    // goes straight to MethodCompletePage.
                    if (ablocmode == null)
                    {
                        Wizard.RemoveAllPages();
                        if (Wizard != null)
                        {
                            Wizard.AddMethodPage("MethodCompletePage");
                            callback();
                        }
                        return;
                    }
                    // Swaps the pressure entry layout for the auto-mode layout while the mode
                    // change is in progress.
                    HideOrShowControl("pressureLayout", false);
                    HideOrShowControl("AutoLayout", true);

                    if (ch != null)
                    {
                        // The delegate receives whether the switch to auto succeeded: true queues
                        // MethodCompletePage, false queues NotAbleToSetAutoPage, and existing
                        // pages are not removed first. The target and actual parameter names come
                        // from the enum descriptions of DeviceBlockConfigParam.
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
            // No pending edits: nothing is written, and the same block-mode handling as in the
            // write callback follows.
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
            // Next stays disabled until ChangeToAutoServiceMode reports back.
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
        /// Visibility changes apply only when the named control exists.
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
