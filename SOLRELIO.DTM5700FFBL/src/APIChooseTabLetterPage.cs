using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Letter page. Combines the chosen letter with the table number checked earlier into one
    /// PM_TABLE_TYPE code and writes it.
    /// </summary>
    public class APIChooseTabLetterPage : MethodPage
    {
        #region Private Members

        private LoadNextCallback _nextCallback;

        private delegate void LoadResultCallback(bool response);

        #endregion

        #region Constructor/Destructor

        public APIChooseTabLetterPage(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        #endregion

        #region Public Members
        public override void Enter()
        {
            if (Wizard == null)
            {
                _Log.Error("APIChooseTabLetterPage::Enter(): Wizard is null.", LogType.FileAndUI);
                return;
            }

            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);

        }


        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }

            string tabLetterInfoString = string.Empty;

            tabLetterInfoString = GetAPILetterSelection();

            if (string.IsNullOrEmpty(tabLetterInfoString))
            {
                _Log.Error("APIChooseTabLetterPage :: HandleAPIRefferal : Verification value is NULL", LogType.FileAndUI);
                return;
            }


            // Letter C leads to thermal expansion. Every other letter leads to the temperature
            // page.
            switch (tabLetterInfoString)
            {
                case "LetterC":
                    Wizard.AddMethodPage("APIThermalExpnsionPage");
                    break;
                default:
                    Wizard.AddMethodPage("APITemperaturePage");
                    break;
            }

            _nextCallback = callback;

            // The next page is queued above, before the write. The callback itself is invoked only
            // from the write result.
            HandleAPIRefferal(callback);

            Controller.ClearAllHotItems();

        }

        #endregion

        #region Private Members

        private void HandleAPIRefferal(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Controller.BindableItemCollection == null || Wizard == null)
            {
                _Log.Error("APIChooseTabLetterPage :: HandleAPIRefferal : Verification value is NULL", LogType.FileAndUI);
                return;
            }

            string tabLetterInfoString = string.Empty;

            tabLetterInfoString = GetAPILetterSelection();

            if (string.IsNullOrEmpty(tabLetterInfoString))
            {
                _Log.Error("APIChooseTabLetterPage :: HandleAPIRefferal : Verification value is NULL", LogType.FileAndUI);
                return;
            }

            DataItemCollection dataColl = Controller.BindableItemCollection;
            ItemValueCollection itemValueCollection = new ItemValueCollection();

            // The item is added first and its value is set below. Value stays unset when no
            // checked table number matches the letter.
            ItemValue value = new ItemValue { Name = "PM_TABLE_TYPE" };
            itemValueCollection.Add(value);
            // Letters A, B and D give 17, 18 and 19 for table 5. Table 23 adds 32 (49, 50, 51),
            // and table 53 adds 64 (81, 82, 83).
            switch (tabLetterInfoString)
            {
                case ("LetterA"):
                {
                        if (dataColl.Contains("Five") == true && Convert.ToBoolean(dataColl["Five"].UserValue))
                        {
                            value.Value = 17;
                        }
                        else if (dataColl.Contains("TwentyThree") == true && Convert.ToBoolean(dataColl["TwentyThree"].UserValue))
                        {
                            value.Value = 49;
                        }
                        else if (dataColl.Contains("FifityThree") == true && Convert.ToBoolean(dataColl["FifityThree"].UserValue))
                        {
                            value.Value = 81;
                        }
                    }
                    break;
                case ("LetterB"):
                    {
                        if (dataColl.Contains("Five") == true && Convert.ToBoolean(dataColl["Five"].UserValue))
                        {
                            value.Value = 18;
                        }
                        else if (dataColl.Contains("TwentyThree") == true && Convert.ToBoolean(dataColl["TwentyThree"].UserValue))
                        {
                            value.Value = 50;
                        }
                        else if (dataColl.Contains("FifityThree") == true && Convert.ToBoolean(dataColl["FifityThree"].UserValue))
                        {
                            value.Value = 82;
                        }
                    }
                    break;
                // Letter C applies to tables 6, 24 and 54, giving 36, 68 and 100, each 32 apart.
                case ("LetterC"):
                    {
                        if (dataColl.Contains("Six") == true && Convert.ToBoolean(dataColl["Six"].UserValue))
                        {
                            value.Value = 36;
                        }
                        else if (dataColl.Contains("TwentyFour") == true && Convert.ToBoolean(dataColl["TwentyFour"].UserValue))
                        {
                            value.Value = 68;
                        }
                        else if (dataColl.Contains("FifityFour") == true && Convert.ToBoolean(dataColl["FifityFour"].UserValue))
                        {
                            value.Value = 100;
                        }
                    }
                    break;
                case ("LetterD"):
                    {
                        if (dataColl.Contains("Five") == true && Convert.ToBoolean(dataColl["Five"].UserValue))
                        {
                            value.Value = 19;
                        }
                        else if (dataColl.Contains("TwentyThree") == true && Convert.ToBoolean(dataColl["TwentyThree"].UserValue))
                        {
                            value.Value = 51;
                        }
                        else if (dataColl.Contains("FifityThree") == true && Convert.ToBoolean(dataColl["FifityThree"].UserValue))
                        {
                            value.Value = 83;
                        }
                    }
                    break;
                // Letter E covers tables 23, 24, 53, 54, 59 and 60, giving 53 to 133 in steps of
                // 16.
                case ("LetterE"):
                    {
                        if (dataColl.Contains("TwentyThree") == true && Convert.ToBoolean(dataColl["TwentyThree"].UserValue))
                        {
                            value.Value = 53;
                        }
                        else if (dataColl.Contains("TwentyFour") == true && Convert.ToBoolean(dataColl["TwentyFour"].UserValue))
                        {
                            value.Value = 69;
                        }
                        else if (dataColl.Contains("FifityThree") == true && Convert.ToBoolean(dataColl["FifityThree"].UserValue))
                        {
                            value.Value = 85;
                        }
                        else if (dataColl.Contains("FifityFour") == true && Convert.ToBoolean(dataColl["FifityFour"].UserValue))
                        {
                            value.Value = 101;
                        }
                        else if (dataColl.Contains("FifityNine") == true && Convert.ToBoolean(dataColl["FifityNine"].UserValue))
                        {
                            value.Value = 117;
                        }
                        else if (dataColl.Contains("Sixty") == true && Convert.ToBoolean(dataColl["Sixty"].UserValue))
                        {
                            value.Value = 133;
                        }
                    }
                    break;
            }

            // Uses a default operation context, unlike the INLINE writes on the table number page.
            Controller.WriteAsync(new OperationContext(), itemValueCollection, new DeviceWriteCallback
                ((WriteResponse writeResponse) =>
                {
                    if (Controller == null || Controller.Device == null || writeResponse == null || writeResponse.ResultCollection == null)
                        return;

                    // On success, hot items are cleared and the wizard moves to the page queued in
                    // OnNext.
                    if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                    {
                        Controller.ClearAllHotItems();
                        callback();
                        return;
                    }

                    else if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error(String.Format("APIChooseTabLetterPage :: OnNext : Write is failed, Response Code : {0}",
                            writeResponse.Status.Code), LogType.FileAndUI);
                    }

                    // Any status that is not good ends on BadStatusAbortPage, including one that
                    // is neither good nor error.
                    if (Wizard != null)
                    {
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }

                    _Log.Error("APIChooseTabLetterPage::HandleAPIRefferal(): Wizard is null.", LogType.FileAndUI);
                }));
        }

        /// <summary>
        /// Returns the first checked letter in A to E order. Returns an empty string when none is
        /// checked or the controller is missing.
        /// </summary>
        private string GetAPILetterSelection()
        {
            string selectedLetter = string.Empty;

            string[] tabs = { "LetterA", "LetterB", "LetterC", "LetterD", "LetterE" };

            foreach (string tab in tabs)
            {
                if (Controller == null)
                {
                    _Log.Error("APIChooseTabLetterPage :: GetAPILetterSelection : Controller is null", LogType.FileAndUI);
                    return string.Empty;
                }

                RadioButton radioButton = Controller.GetControl(tab) as RadioButton;

                if (radioButton != null)
                {
                    if (radioButton.IsChecked() == true)
                    {
                        selectedLetter = tab;
                        break;
                    }
                }
            }

            return selectedLetter;
        }

        #endregion
    }
}
