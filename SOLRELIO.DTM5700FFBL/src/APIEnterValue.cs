/*
 * Reads the reference temperature and its unit code from the device when the page opens, then
 * checks and writes the reference temperature the user enters. Enter reads both items, copies the
 * results into the controller's data items and stores the parsed unit code in the value field.
 * OnNext later uses that field for its range check, so it relies on Enter having succeeded. While
 * the read runs, the message layout is shown, the entry layout is hidden and the buttons stay
 * disabled. OnNext then either replaces the page queue with an abort or validation page, or writes
 * the value and queues the pressure page.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;
namespace SOLRELIO.DTM5700FFBL
{
    public class APIEnterValue : MethodPage
    {
        #region Private Members

        ILogger _Logger;
        /// <summary>
        /// Unit code parsed from PM_TEMP_UNITS in Enter; it stays 0 until a read succeeds, and with
        /// 0 OnNext skips the range check.
        /// </summary>
        private ushort value;

        #endregion


        #region Constructor/Destructor

        public APIEnterValue(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }



        #endregion


        #region Public Members

        /// <summary>
        /// Returns without reading when the page is not yet attached to a controller and wizard.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null || Wizard == null)
            {
                return;
            }

            // Buttons stay disabled until the read callback chooses between Next and Cancel.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            ItemCollection dataItemCol = new ItemCollection();

            dataItemCol.Add(new Item("PM_REF_TEMP"));
            dataItemCol.Add(new Item("PM_TEMP_UNITS"));

            HideOrShowControl("APITemperaturePageLayout", false);
            HideOrShowControl("TempMessageLayout", true);           

            // High-priority online read whose result arrives later on the callback, so Enter
            // returns before the layouts change again.
            Controller.ReadAsync(new OperationContext
            {
                Priority = Priorities.High,
                OperationMode = OperationMode.Online
            }, dataItemCol, new DeviceReadCallback((ReadResponse readresponse) =>
            {
                // The page may have been detached while the read was pending.
                if (Controller == null || Wizard == null)
                {
                    return;
                }
                // Any failed read is logged and leaves the entry layout hidden with only Cancel
                // offered.
                if (readresponse == null || readresponse.ResultCollection == null)
                {
                    _Log.Error("APIEnterValue :: Enter : readresponse or readresponse.ResultCollection is Null.", LogType.FileAndUI);
                    Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                    return;
                }
                if (StatusCode.IsError(readresponse.Status))
                {
                    _Log.Error(string.Format("APIEnterValue :: Enter : Read is Failed, Response code : {0}", readresponse.Status.Code), LogType.FileAndUI);
                    Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                    return;
                }

                if (readresponse.ResultCollection["PM_REF_TEMP"].Value == null || readresponse.ResultCollection["PM_TEMP_UNITS"].Value == null)
                {
                    _Log.Error("APIEnterValue :: Enter : PM_REF_TEMP or PM_TEMP_UNITS is Null.", LogType.FileAndUI);
                    Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                    return;
                }

                // Example: a unit value of "1001" parses to 1001, while a non-numeric value, a
                // negative one or one above 65535 fails the parse and ends at Cancel.
                if (ushort.TryParse(readresponse.ResultCollection["PM_TEMP_UNITS"].Value.ToString(), out value) == false)
                {
                    _Log.Error("APIEnterValue :: Enter : PM_TEMP_UNITS is not a unit code.", LogType.FileAndUI);
                    Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                    return;
                }

                // Pushes each returned value into the matching controller data item so bound
                // controls show the device values; names with no data item are skipped.
                foreach (ItemValueResult itemValueResult in readresponse.ResultCollection)
                {
                    if (itemValueResult != null)
                    {
                        if (Controller != null)
                        {
                            DataItem dataItem = Controller.GetItem(itemValueResult.Name);
                            if (dataItem != null)
                            {
                                dataItem.SetDeviceValue(itemValueResult);
                            }
                        }
                    }
                }

                // The entry layout is shown and Next enabled only after every check above has
                // passed.
                HideOrShowControl("APITemperaturePageLayout", true);
                HideOrShowControl("TempMessageLayout", false);

                Wizard.IsWidgetEnabled = true;

                Wizard.SetActionButtonState(MethodPageButtonState.Next);
            }));

        }

        /// <summary>
        /// Ends in one of four ways: abort page, validation page, pressure page after a successful
        /// write, or a silent return with no callback when a check fails.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("APIEnterValue :: OnNext : Verification value is NULL", LogType.FileAndUI);
                return;
            }

            if (Wizard == null)
            {
                _Log.Error("APIEnterValue::OnNext(): Wizard is null.", LogType.FileAndUI);
                return;
            }

            // Any invalid pending user edit replaces the remaining pages with the abort page.
            bool isfailed = Controller.IsInValidHotItemsExist();
            if (isfailed == true)
            {
                Wizard.RemoveAllPages();

                if (Wizard == null)
                {
                    _Log.Error("APIEnterValue :: OnNext : Wizard is null.", LogType.FileAndUI);
                    return;
                }
                Wizard.AddMethodPage("BadStatusAbortPage");
                callback();
                return;
            }


            DataItem dataItemRefTemp = Controller.GetItem("PM_REF_TEMP");

            // A missing entered value, or one that does not parse as a double, returns without
            // calling back and leaves the wizard on this page.
            if (dataItemRefTemp == null || dataItemRefTemp.UserValue == null)
            {
                return;
            }

            double refTemValue;

            if (double.TryParse(dataItemRefTemp.UserValue.ToString(), out refTemValue) == false)
            {
                return;
            }


            // The range check applies only when the unit code is 1001. For example, 200 is above
            // 150 and -60 is below -50, so pending edits are cleared and the validation page
            // replaces the queue, while 25 passes on to the write.
            if (value == 1001)
            {
                if (refTemValue < -50 || refTemValue > 150)
                {
                    Controller.ClearAllHotItems();

                    Wizard.RemoveAllPages();

                    if (Wizard == null)
                    {
                        _Log.Error("APIEnterValue :: OnNext : Wizard is null.", LogType.FileAndUI);
                        return;
                    }

                    Wizard.AddMethodPage("APITemperatureValidationPage");
                    callback();
                    return;
                }
            }

            ItemValueCollection itemvaluecol = new ItemValueCollection();
            itemvaluecol.Add(new ItemValue("PM_REF_TEMP", refTemValue));

            // Writes the parsed double rather than the raw user text; a null response returns
            // without calling back.
            Controller.WriteAsync(new OperationContext(), itemvaluecol, new DeviceWriteCallback((WriteResponse writeResponse) =>
            {
                if (Controller == null || Wizard == null)
                {
                    return;
                }

                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    return;
                }

                // A failed write appends the abort page without clearing the queue, unlike the
                // earlier abort path.
                if (StatusCode.IsError(writeResponse.Status.Code))
                {
                    _Log.Error("APIEnterValue :: OnNext : Verification value is NULL", LogType.FileAndUI);

                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                    return;
                }

                Wizard.AddMethodPage("APIPressurePage");
                callback();

                return;

            }));                        
        }

        #endregion

        #region private Member 

        /// <summary>
        /// Sets a named control's Visible flag; names the controller cannot resolve are ignored.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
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

        #endregion
    }
}
