/*
 * Runs the page where the user edits the concentration matrix and writes it to the device. Enter
 * reads 55 items in one low-priority read and copies every returned value into the controller's
 * data items as device values. It then shows the density and reference-temperature layouts and
 * enables Next. OnNext stops when any hot item is invalid, and otherwise swaps the entry layout
 * for the reset layout. It writes the hot items only when the controller is dirty, then queues the
 * completion page, or the abort page on a failed write.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;
namespace SOLRELIO.DTM5700FFBL
{
    public class EnterMatrixDataWriteHotItemsOperation : MethodPage
    {
        private ILogger _Logger;
        public EnterMatrixDataWriteHotItemsOperation(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }

        public override void Enter()
        {
            base.Enter();
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            // The 55 names are 2 header items, 5 concentration and 6 temperature index values, a
            // 6-by-5 grid indexed temperature first then concentration, and 6
            // concentration/density pairs.
            String[] readItems = 
            { 
                        "CM_CONC_UNITS",
                        "CM_REF_TEMP",
                        "CurveConcentrationIndex1Value",
                        "CurveConcentrationIndex2Value",
                        "CurveConcentrationIndex3Value",
                        "CurveConcentrationIndex4Value",
                        "CurveConcentrationIndex5Value",
                        "CurveTemperatureIndex1Value",
                        "CurveTemperatureIndex2Value",
                        "CurveTemperatureIndex3Value",
                        "CurveTemperatureIndex4Value",
                        "CurveTemperatureIndex5Value",
                        "CurveTemperatureIndex6Value",
                        "CurveTemperature1Concentration1",
                        "CurveTemperature1Concentration2",
                        "CurveTemperature1Concentration3",
                        "CurveTemperature1Concentration4",
                        "CurveTemperature1Concentration5",
                        "CurveTemperature2Concentration1",
                        "CurveTemperature2Concentration2",
                        "CurveTemperature2Concentration3",
                        "CurveTemperature2Concentration4",
                        "CurveTemperature2Concentration5",
                        "CurveTemperature3Concentration1",
                        "CurveTemperature3Concentration2",
                        "CurveTemperature3Concentration3",
                        "CurveTemperature3Concentration4",
                        "CurveTemperature3Concentration5",
                        "CurveTemperature4Concentration1",
                        "CurveTemperature4Concentration2",
                        "CurveTemperature4Concentration3",
                        "CurveTemperature4Concentration4",
                        "CurveTemperature4Concentration5",
                        "CurveTemperature5Concentration1",
                        "CurveTemperature5Concentration2",
                        "CurveTemperature5Concentration3",
                        "CurveTemperature5Concentration4",
                        "CurveTemperature5Concentration5",
                        "CurveTemperature6Concentration1",
                        "CurveTemperature6Concentration2",
                        "CurveTemperature6Concentration3",
                        "CurveTemperature6Concentration4",
                        "CurveTemperature6Concentration5",
                        "ConcentrationPercentageValue1",
                        "ConcentrationPercentageValue2",
                        "ConcentrationPercentageValue3",
                        "ConcentrationPercentageValue4",
                        "ConcentrationPercentageValue5",
                        "ConcentrationPercentageValue6",
                        "DensityAtConcentrationYValue1",
                        "DensityAtConcentrationYValue2",
                        "DensityAtConcentrationYValue3",
                        "DensityAtConcentrationYValue4",
                        "DensityAtConcentrationYValue5",
                        "DensityAtConcentrationYValue6"


        };

            ItemCollection item = new SOLRELIO.Data.ItemCollection();
            item.AddItems(readItems);
            // The widget is enabled before the read returns, while the button state moves to Next
            // only once all values have arrived.
            Wizard.IsWidgetEnabled = true;
            Controller.Device.ReadAsync(new OperationContext{Priority = Priorities.Low}, item, (readResponse) =>
            {
                if (Controller == null || Wizard == null)
                {
                    return;
                }
                // A missing response is only logged; the layouts stay as they are and Next is not
                // enabled by this read.
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("EnterMatrixDataWriteHotItemsOperation::OnEnter(): Readresponse is null", LogType.FileOnly);
                    return;
                }
                // All 55 names are checked before any value is applied, so a single missing or
                // null value leaves every data item untouched rather than filling part of the
                // table.
                foreach (var currentItem in readItems)
                {
                    if (readResponse.ResultCollection.Contains(currentItem) == false)
                    {
                        _Log.Error("EnterMatrixDataWriteHotItemsOperation::OnEnter(): Item not found", LogType.FileOnly);
                        return;
                    }
                    if (readResponse.ResultCollection[currentItem].Value == null)
                    {
                        _Log.Error("EnterMatrixDataWriteHotItemsOperation::OnEnter(): Item is null", LogType.FileOnly);
                        return;
                    }
                }
                // Results are matched to data items by name; a result whose name has no data item
                // is skipped.
                foreach (ItemValueResult value in readResponse.ResultCollection)
                {
                    if (value != null)
                    {
                        DataItem item1 = Controller.GetItem(value.Name);
                        if (item1 != null)
                        {
                            item1.SetDeviceValue(value);
                        }
                    }
                }
                // Once the data is in place, the reset layout is hidden and the density and
                // reference-temperature layouts and tables are shown.
                HideOrShowlayouts("ResetMatrixLayout", false);
                HideOrShowlayouts("FluidDensityLayout", true);
                HideOrShowTable("DensityTableLayout", true);
                HideOrShowlayouts("FluidDensityRefLayout", true);
                HideOrShowTable("RefTempTableLayout", true);

                Wizard.SetActionButtonState(MethodPageButtonState.Next);
            });
        }
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            // Invalid hot items stop the method: the queue is cleared, only the abort page
            // follows, and nothing is written.
            Boolean isInvalidHotItemExist = Controller.IsInValidHotItemsExist();
            if (isInvalidHotItemExist == true)
            {
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("EnterMatrixDataWriteHotItemsOperation :: OnNext : Wizard is null.", LogType.FileOnly);
                    return;
                }
                Wizard.AddMethodPage("BadStatusAbortPage");
                callback();
                return;
            }
            // The entry layout is hidden and the reset layout shown before any write starts; both
            // lookups tolerate a missing control.
            IControl control = Controller.GetControl("EnterMatrixDataLayout");
            if (control != null)
            {
                IControl layout = control;
                if (layout != null)
                {
                    layout.Visible = false;
                }
            }

            IControl control1 = Controller.GetControl("ResetMatrixLayout");
            if (control1 != null)
            {
                IControl layout = control1;
                if (layout != null)
                {
                    layout.Visible = true;
                }
            }
            // Only a dirty controller is written; when nothing was changed, the write is skipped
            // and the method goes straight to completion.
            if (Controller.IsDirty)
            {
                Controller.WriteHotItemsAsync(Priorities.Normal, new DeviceWriteCallback((writeresponse) =>
                {
                    if (Controller == null || Wizard == null)
                    {
                        return;
                    }
                    // A missing write response is only logged, so neither a page nor the callback
                    // follows and the wizard does not advance.
                    if (writeresponse == null || writeresponse.ResultCollection == null)
                    {
                        _Log.Error("EnterMatrixDataWriteHotItemsOperation :: OnNext : writeresponse or writeresponse.ResultCollection is Null", LogType.FileOnly);
                        return;
                    }
                    // The overall response status decides the outcome; per-item results are not
                    // inspected.
                    if (StatusCode.IsError(writeresponse.Status))
                    {
                        _Log.Error("EnterMatrixDataWriteHotItemsOperation :: OnNext : Write is Failed", LogType.FileOnly);
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }
                    else
                    {
                        // On success the completion page is added without clearing the queue,
                        // unlike the unchanged-data branch below, which clears it first.
                        Wizard.AddMethodPage("EnterMatrixDataComplete");
                        callback();
                    }
                }));

            }
            else
            {
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("EnterMatrixDataWriteHotItemsOperation :: OnNext : Wizard is null.", LogType.FileOnly);
                    return;
                }
                Wizard.AddMethodPage("EnterMatrixDataComplete");
                callback();
            }
        }

        /// <summary>
        /// Sets the visibility of a named control; a missing control is ignored.
        /// </summary>
        private void HideOrShowlayouts(string name, bool status)
        {
            IControl control = Controller.GetControl(name);
            if (control == null)
                return;

            IControl layout = control;
            if (layout == null)
                return;

            layout.Visible = status;
        }

        /// <summary>
        /// Behaves like HideOrShowlayouts; this page calls it for the table controls.
        /// </summary>
        private void HideOrShowTable(string name, bool status)
        {
            IControl control = Controller.GetControl(name);
            if (control == null)
                return;
            control.Visible = status;

        }
    }
}
