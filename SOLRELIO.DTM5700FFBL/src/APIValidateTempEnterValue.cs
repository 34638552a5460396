/*
 * Collects a reference temperature, range-checks it and writes it to the device before moving on
 * to APIPressurePage. Enter reads PM_REF_TEMP and PM_TEMP_UNITS online at low priority, copies
 * them into the controller's data items and keeps the unit code in value. OnNext aborts on invalid
 * hot items and rejects temperatures outside -50 to 150 when the unit code is 1001. Otherwise it
 * writes PM_REF_TEMP and queues the next page from the write callback.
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
    public class APIValidateTempEnterValue : MethodPage
    {
        private ILogger _Logger;
        /// <summary>
        /// Unit code parsed from PM_TEMP_UNITS by Enter's read; it is 0 until then, which skips the
        /// 1001 range check.
        /// </summary>
        private ushort value;
        public APIValidateTempEnterValue(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        public override void Enter()
        {
            if (Controller == null)
                return;
            if (Wizard == null)
            {
                return;
            }
            // Next stays disabled until the read succeeds and switches the buttons to Finish.
            Wizard.SetActionButtonState(MethodPageButtonState.NextDisabled);

            ItemCollection itemCollection = new ItemCollection();


            itemCollection.Add(new Item("PM_REF_TEMP"));
            itemCollection.Add(new Item("PM_TEMP_UNITS"));

            // The read is forced online at low priority; the callback re-checks Controller and
            // Wizard because it runs after Enter returns.
            Controller.ReadAsync(new OperationContext() { Priority = Priorities.Low, OperationMode = OperationMode.Online }, itemCollection, delegate (ReadResponse readresponse)
            {
                if ((Controller == null) || (Wizard == null))
                {
                    return;
                }
                if (readresponse == null || readresponse.ResultCollection == null)
                {
                    return;
                }
                if (StatusCode.IsError(readresponse.Status))
                {
                    return;
                }
                if ((readresponse.ResultCollection["PM_REF_TEMP"].Value == null) || (readresponse.ResultCollection["PM_TEMP_UNITS"].Value == null))
                {
                    return;
                }
                // Only a parsable unit code lets the results be copied and the page unlocked; a
                // failed parse leaves value at 0.
                if (ushort.TryParse(readresponse.ResultCollection["PM_TEMP_UNITS"].Value.ToString(),out value))
                {
                    foreach (ItemValueResult itemValue in readresponse.ResultCollection)
                    {
                        if ((itemValue != null) && (Controller != null))
                        {
                            DataItem dataItem = Controller.GetItem(itemValue.Name);
                            if (dataItem != null)
                            {
                                dataItem.SetDeviceValue(itemValue);
                            }
                        }
                    }
                    Wizard.IsWidgetEnabled = true;
                    Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                }

            });
        }
        public override void OnNext(LoadNextCallback callback)
        {
            if ((Controller == null) || (Controller.Device == null))
            {
                _Log.Error("APIEnterValue :: OnNext : Verification value is NULL");
                return;
            }
            if (Wizard == null)
            {
                _Log.Error("APIEnterValue::OnNext(): Wizard is null.");
                return;
            }
            // Invalid hot items replace all queued pages with BadStatusAbortPage.
            bool isBad = Controller.IsInValidHotItemsExist();
            if (isBad)
            {
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("APIEnterValue :: OnNext : Wizard is null.");
                    return;
                }
                Wizard.AddMethodPage("BadStatusAbortPage");
                callback();
                return;
            }
            // A missing item, a null user value or unparsable text returns without callback.
            DataItem refTemperatrure = Controller.GetItem("PM_REF_TEMP");
            if (refTemperatrure == null)
            {
                return;
            }
            if (refTemperatrure.UserValue == null)
            {
                return;
            }
            double refTemperature;
            bool check = double.TryParse(refTemperatrure.UserValue.ToString(), out refTemperature);
            if (!check)
            {
                return;
            }
            // Example with unit code 1001: -60 or 151 fail, so the hot items are cleared and the
            // pages are replaced by APITemperatureValidationPage; -50 and 150 pass. Other codes
            // skip the check.
            if (value == 1001)
            {
                if (refTemperature<-50 || refTemperature >150)
                {
                    Controller.ClearAllHotItems();
                    Wizard.RemoveAllPages();
                    if (Wizard == null)
                    {
                        _Log.Error("APIEnterValue :: OnNext : Wizard is null.");
                        return;
                    }
                    Wizard.AddMethodPage("APITemperatureValidationPage");
                    callback();
                    return;
                }
            }
           // The parsed double is written directly as PM_REF_TEMP, whether or not the controller
           // is dirty.
           ItemValueCollection itemValueCollection = new ItemValueCollection();
            itemValueCollection.Add(new ItemValue("PM_REF_TEMP", refTemperature));

            Controller.WriteAsync(new OperationContext(), itemValueCollection, delegate (WriteResponse writeResponse)
            {
                if ((Controller == null) || (Wizard == null))
                {
                    return;
                }
                // A null response returns without callback, so the wizard stays here.
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    return;
                }
                // The status code is cast to StatusCode for the check; an error adds
                // BadStatusAbortPage, otherwise APIPressurePage is queued.
                if (StatusCode.IsError((StatusCode)writeResponse.Status.Code))
                {
                    _Log.Error("APIEnterValue :: OnNext : Verification value is NULL");
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                    return;
                }
                Wizard.AddMethodPage("APIPressurePage");
                callback();
                return;
            });
            
        }
    }
}
