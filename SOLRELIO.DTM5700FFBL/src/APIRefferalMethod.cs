/*
 * Routes the referral method by the selection items the user set: Five, Six, TwentyThree,
 * FifityThree, TwentyFour, FifityFour, FifityNine and Sixty. The first matching group decides the
 * route. Some groups go straight to a tab-letter page; others first write a PM_TABLE_TYPE value
 * and move on once the write succeeds. Enter only enables the widget and the Next button. Each
 * item is tested with Contains before its value is read, so a missing item counts as unselected.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTM5700FFBL
{
    public class APIRefferalMethod : MethodPage
    {
        public APIRefferalMethod(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void Enter()
        {
            if (Wizard == null)
            {
                _Log.Error("APIRefferalMethod::Enter(): Wizard is null.", LogType.FileAndUI);
                return;
            }

            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);

        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("APIRefferalmethod :: OnNext : Verification value is NULL", LogType.FileAndUI);
                return;
            }

            if (Wizard == null)
            {
                _Log.Error("APIRefferalMethod::OnNext(): Wizard is null.", LogType.FileAndUI);
                return;
            }

            // Invalid pending edits send the wizard to the abort page before any selection is
            // checked.
            bool isfailed = Controller.IsInValidHotItemsExist();
            if (isfailed == true)
            {

                Wizard.AddMethodPage("BadStatusAbortPage");
                callback();
                return;
            }

            // Selections come from the bindable items and are read through Convert.ToBoolean, so a
            // null user value counts as false.
            DataItemCollection dataitemcoll = (Controller as WidgetController).BindableItemCollection;

            if (dataitemcoll == null)
            {
                _Log.Error("APIRefferalmethod :: OnNext : Verification value is NULL", LogType.FileAndUI);
                return;
            }

            // Groups are tested in this order and only the first true one acts; for example, with
            // Five and Sixty both true, only APIChooseTabLetterABD is queued.
            if (dataitemcoll.Contains("Five") == true && Convert.ToBoolean(dataitemcoll["Five"].UserValue))
            {

                Wizard.AddMethodPage("APIChooseTabLetterABD");
                callback();

            }
            else if (dataitemcoll.Contains("Six") == true && Convert.ToBoolean(dataitemcoll["Six"].UserValue))
            {
                ItemValueCollection itemValueCollection = new ItemValueCollection();

                DataItem PmTableTypeDatItem = Controller.GetItem("Six");
                // Rechecks the item through GetItem by comparing its text to "True"; if that check
                // fails, the collection stays empty but the write is still sent.
                if (PmTableTypeDatItem != null && PmTableTypeDatItem.UserValue!= null && PmTableTypeDatItem.UserValue.ToString() == "True")
                {
                    itemValueCollection.Add(new ItemValue("PM_TABLE_TYPE", 36));//Write TableType "36"
                }

                // Online write; the next page is chosen in the callback, and a null response
                // returns without calling back.
                Controller.WriteAsync(new OperationContext { OperationMode = OperationMode.Online }, itemValueCollection, new DeviceWriteCallback((WriteResponse writeresponse) =>
                {
                    if (Controller == null || Controller.Device == null || writeresponse == null || writeresponse.ResultCollection == null)
                        return;

                    if (StatusCode.IsError(writeresponse.Status))
                    {
                        _Log.Error(string.Format("APIRefferalMethod :: OnNext : Write Failed, Response Code {0}", writeresponse.Status.Code), LogType.FileAndUI);

                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }

                    // A successful table-type write for Six continues to the thermal expansion
                    // page.
                    Wizard.AddMethodPage("APIThermalExpnsionPage");
                    callback();
                    return;
                }));
            }
            else if ((dataitemcoll.Contains("TwentyThree") == true && Convert.ToBoolean(dataitemcoll["TwentyThree"].UserValue)) || (dataitemcoll.Contains("FifityThree") == true && Convert.ToBoolean(dataitemcoll["FifityThree"].UserValue)))
            {

                Wizard.AddMethodPage("APIChooseTabLetterABDE");
                callback();

            }
            else if ((dataitemcoll.Contains("TwentyFour") == true && Convert.ToBoolean(dataitemcoll["TwentyFour"].UserValue)) || (dataitemcoll.Contains("FifityFour") == true && Convert.ToBoolean(dataitemcoll["FifityFour"].UserValue)))
            {

                Wizard.AddMethodPage("APIChooseTabLetterCE");
                callback();

            }
            else if ((dataitemcoll.Contains("FifityNine") == true && Convert.ToBoolean(dataitemcoll["FifityNine"].UserValue)) || (dataitemcoll.Contains("Sixty") == true && Convert.ToBoolean(dataitemcoll["Sixty"].UserValue)))
            {

                ItemValueCollection itemValueCollection = new ItemValueCollection();

                DataItem PmTableType1IttmDatItem = Controller.GetItem("FifityNine");
                DataItem PmTableType2ItemDatItem = Controller.GetItem("Sixty");
                // If FifityNine and Sixty are both true, both values go into the collection under
                // the same item name, 117 first and then 133.
                if (PmTableType1IttmDatItem!=null && PmTableType1IttmDatItem.UserValue  != null && PmTableType1IttmDatItem.UserValue.ToString() == "True")
                {
                    itemValueCollection.Add(new ItemValue("PM_TABLE_TYPE",117));//Write TableType "117"
                }

                if (PmTableType2ItemDatItem!=null && PmTableType2ItemDatItem.UserValue!=null &&PmTableType2ItemDatItem.UserValue.ToString() == "True")
                {
                    itemValueCollection.Add(new ItemValue("PM_TABLE_TYPE", 133));//Write TableType "133"
                }

                Controller.WriteAsync(new OperationContext { OperationMode = OperationMode.Online }, itemValueCollection, new DeviceWriteCallback((WriteResponse writeresponse) =>
                {
                    if (Controller == null || Controller.Device == null || writeresponse == null || writeresponse.ResultCollection == null)
                        return;

                    if (StatusCode.IsError(writeresponse.Status))
                    {
                        _Log.Error(string.Format("APIRefferalMethod :: OnNext : Write Failed, Response Code {0}", writeresponse.Status.Code), LogType.FileAndUI);

                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }

                    // Both of these table types continue to the temperature page.
                    Wizard.AddMethodPage("APITemperaturePage");
                    callback();
                    return;
                }));
            }

            // Runs on every path past the checks, right after a write is started rather than after
            // it finishes; when no group matched, nothing is queued and callback is not called.
            Controller.ClearAllHotItems();
            
        }

    }

}
