/*
 * Drives a wizard page that shows the device's current application and asks whether to change it.
 * Enter disables the buttons and reads PAO_FLUID_TYPE online. It turns the raw value into a
 * localized label, writes a sentence into the CurrentAPMAppication text block and then enables
 * Next. OnNext routes the wizard on the Yes or No button state. It also checks whether the shared
 * "ModeVal" object was stored by APMFeatureGetFlow, which happens when the transducer block
 * reported auto mode.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Linq;

namespace SOLRELIO.DTM5700FFBL
{
    //Name- 5700-FF-APM-Enable-Option
    /*
    EDD Methods addressed in this class are:
    Method: APM Enable Option
    Method: Abort Option
     */

    public class APMEnableOption : MethodPage
    {
        public APMEnableOption(ILogger logger)
            : base(logger)
        {

        }

        /// <summary>
        /// Most early returns, here or inside the read callback, leave the action buttons disabled.
        /// Next becomes available only after the read, the label lookup and the control lookup have
        /// all succeeded.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("APMEnableOption :: Enter :  Controller or Device is returning Null.", LogType.ExceptionLog);
                return;
            }
            // Back/Cancel is set first and then everything is disabled, so nothing can be pressed
            // while the asynchronous read is outstanding.
            Wizard.SetActionButtonState(MethodPageButtonState.BackCancel);
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            ItemCollection items = new ItemCollection { new Item("PAO_FLUID_TYPE") };
            // The reply arrives in a callback, possibly after the page state has changed, which is
            // why Controller, Device and Wizard are checked again before use.
            Controller.ReadAsync(new OperationContext() { SessionID = Controller.SessionID, OperationMode = OperationMode.Online }, items, (readResponse) =>
            {
                if (Controller == null || Controller.Device == null || Wizard == null)
                {
                    _Log.Error("APMEnableOption :: Enter :  Controller or Wizard is returning Null.", LogType.ExceptionLog);
                    return;
                }
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("APMSelectApplicatoinOption :: Enter : readresponse or  readresponse.ResultCollection is Null.", LogType.ExceptionLog);
                    return;
                }
                if (StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error(string.Format("APMSelectApplicatoinOption :: Enter : Read is Failed, Response code : {0}", readResponse.Status.Code), LogType.ExceptionLog);
                    return;
                }

                // FirstOrDefault gives null when the device returned no result named
                // PAO_FLUID_TYPE, and the next check turns that into a logged exit.
                ItemValueResult itemValueResult = readResponse.ResultCollection.Where(RC => RC.Name == "PAO_FLUID_TYPE").FirstOrDefault();

                if (itemValueResult == null || itemValueResult.Value == null)
                {
                    _Log.Error("APMSelectApplicatoinOption :: Enter : itemValueResult or  itemValueResult.Value is Null.", LogType.ExceptionLog);
                    return;
                }
                // The raw value is turned into text and mapped to its enumeration label through
                // the device configuration for this parameter. That label is then looked up as a
                // localized string, and an empty result stops the page below.
                string FluidType = Controller.ResourceProvider.GetString(Controller.Device.FDADeviceConfiguration.GetEnumLabel(itemValueResult.Name, itemValueResult.Value.ToString()));
                if (Controller.Device == null || Controller.ResourceProvider == null || Controller.Device.FDADeviceConfiguration == null)
                {
                    _Log.Error("APMSelectApplicatoinOption :: Enter : Verification value is Null", LogType.ExceptionLog);
                }

                if (string.IsNullOrEmpty(FluidType))
                {
                    _Log.Error("APMSelectApplicatoinOption :: Enter : string is Null.", LogType.ExceptionLog);
                    return;
                }


                // Only the raw text "0" picks the 'Advance Phase Measurement' wording; any other
                // value, for example "2", produces 'Current device application is ...'. Both
                // branches write into the same label control.
                if (itemValueResult.Value.ToString() == "0")
                {
                    string displayText = string.Format("'Advance Phase Measurement' is '{0}.'", FluidType);

                    IControl objLabel = Controller.GetControl("CurrentAPMAppication");
                    if (objLabel == null)
                    {
                        _Log.Error("APMSelectApplicatoinOption :: Enter : Failed to get the control", LogType.ExceptionLog);
                        return;
                    }
                    // A control that exists but is not a StaticTextBlock is skipped silently, and
                    // the page still goes on to enable Next.
                    StaticTextBlock _lblAPMApp = objLabel as StaticTextBlock;
                    if (_lblAPMApp != null)
                    {
                        if (!string.IsNullOrEmpty(displayText))
                        {
                            _lblAPMApp.SetLabelText(displayText);
                        }
                    }
                }
                else
                {
                    string displayText = string.Format("Current device application is '{0}.'", FluidType);

                    IControl objLabel = Controller.GetControl("CurrentAPMAppication");
                    if (objLabel == null)
                    {
                        _Log.Error("APMSelectApplicatoinOption :: Enter : Failed to get the control", LogType.ExceptionLog);
                        return;
                    }
                    StaticTextBlock _lblAPMApp = objLabel as StaticTextBlock;
                    if (_lblAPMApp != null)
                    {
                        if (!string.IsNullOrEmpty(displayText))
                        {
                            _lblAPMApp.SetLabelText(displayText);
                        }
                    }
                }
                Wizard.IsWidgetEnabled = true;
                Wizard.SetActionButtonState(MethodPageButtonState.Next);
            });

        }

        /// <summary>
        /// Yes with ModeVal present clears the queue and adds the out-of-service page. Yes without
        /// ModeVal clears it and adds the application selection page. No appends MethodCompletePage
        /// without clearing, and neither button selected appends BadStatusAbortPage. Each of these
        /// paths ends by calling the callback so the wizard loads the page just added.
        /// </summary>
        public override void OnNext(UI.LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("APMEnableOption:OnNext: Controller is null", LogType.ExceptionLog);
                return;
            }
            // Only whether ModeVal is null matters here, not its value.
            var ModeVal = Controller.GetObject("ModeVal");
            DataItemCollection data = Controller.BindableItemCollection;
            if (data == null || Controller == null || Controller.BindableItemCollection == null || Wizard == null)
            {
                _Log.Error("APMEnableOption:OnNext:Failed to navigate, BindableItemCollection is null", LogType.ExceptionLog);
                return;
            }
            // UserValue is compared as text, so only a value whose ToString is exactly "True"
            // counts as selected; a boolean true gives that text.
            if (data.Contains("btn_Yes") && data["btn_Yes"].UserValue != null && data["btn_Yes"].UserValue.ToString() == "True")
            {
                if (ModeVal != null)
                {
                    // Clearing the queued pages first makes the added page the next one shown,
                    // instead of one behind earlier entries.
                    Wizard.RemoveAllPages();
                    if (Wizard == null)
                    {
                        _Log.Error("APMEnableOption :: OnNext : Wizard is null.", LogType.ExceptionLog);
                        return;
                    }
                    Wizard.AddMethodPage("APMToEnableflowOutOfServiceFlowPage");
                    callback();
                }
                else
                {
                    Wizard.RemoveAllPages();
                    if (Wizard == null)
                    {
                        _Log.Error("APMEnableOption :: OnNext : Wizard is null.", LogType.ExceptionLog);
                        return;
                    }
                    Wizard.AddMethodPage("APM_SelectAppOptionPage");
                    callback();
                }
            }
            else if (data.Contains("btn_No") && data["btn_No"].UserValue != null && data["btn_No"].UserValue.ToString() == "True")
            {
                Wizard.AddMethodPage("MethodCompletePage");
                callback();
            }
            else
            {
                _Log.Error("APMEnableOption::OnNext:Cannot Find Controls", LogType.ExceptionLog);
                Wizard.AddMethodPage("BadStatusAbortPage");
                callback();
            }
        }


    }
}
