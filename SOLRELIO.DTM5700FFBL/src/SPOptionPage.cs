/*
 * Turns USB_PORT_EN on or off after asking the user to confirm. Enter reads USB_PORT_EN, stores 1
 * or 0 in Optionvalue, and shows the "SPEnable" or "SPDisable" text along with the Yes and No
 * buttons. OnNext relies on that stored value. With Yes it writes the opposite value and adds the
 * description page for the new state; with No it writes nothing and adds the page for the
 * unchanged state. Enter must complete before OnNext, since Optionvalue is assigned only in its
 * read callback.
 */
using System;
using System.Linq;
using System.Windows.Automation;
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
    internal class SPOptionPage : MethodPage
    {
        /// <summary>
        /// Raw parsed USB_PORT_EN value from the last read.
        /// </summary>
        int value;
        /// <summary>
        /// State that OnNext toggles; it starts at 0 and is left unchanged when the read value is
        /// neither 0 nor 1.
        /// </summary>
        int Optionvalue;
        /// <summary>
        /// Holds whether the read value parsed as an integer.
        /// </summary>
        bool _Result;

        public SPOptionPage(ILogger logger)
            : base(logger)
        {

        }

        public override void Enter()
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
                return;
            // The action buttons stay disabled until the read callback decides between Next and
            // Cancel.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            var yesCntrl = Controller.GetControl("btn_Yes");
            var noCntrl = Controller.GetControl("btn_No");

            // The Yes and No buttons must exist, because they are shown only after the read.
            if (yesCntrl == null || noCntrl == null)
                return;

            var readCollection = new ItemCollection { new Item("USB_PORT_EN") };
            if (readCollection == null || readCollection.Count <= 0)
                return;
            Controller.ReadAsync(new OperationContext(), readCollection, readResponse =>
            {
                // A missing response, an error status or a missing or null item leaves only Cancel
                // available.
                if (readResponse == null || StatusCode.IsError(readResponse.Status) || readResponse.ResultCollection == null || !readResponse.ResultCollection.Contains("USB_PORT_EN") || readResponse.ResultCollection["USB_PORT_EN"].Value == null)
                {
                    _Log.Error("SPOptionPage::Enter:Response or ResultCollection is null");
                    if (Wizard != null)
                        Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                    return;
                }
                if (Wizard == null || Controller == null || Controller.Device == null)
                    return;
                // For example, "1" parses to 1; any non-numeric text fails and leaves only Cancel.
                _Result = int.TryParse(readResponse.ResultCollection["USB_PORT_EN"].Value.ToString(), out this.value);
                if (!_Result)
                {
                    _Log.Error("SPOptionPage::Enter:Fail to parse blockInstance value.");
                    Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                    return;
                }
                // A value of 1 means the port is currently enabled, so the enable text is shown
                // and Optionvalue records 1.
                if (value == 1)
                {
                    HideOrShowControl("PleaseWaitMessage", false);
                    HideOrShowControl("SPDisable", false);
                    HideOrShowControl("SPEnable", true);
                    yesCntrl.Visible = true;
                    noCntrl.Visible = true;
                    this.Optionvalue = 1;

                }
                else if (this.value == 0)
                {
                    // A value of 0 shows the disable text and records 0.
                    HideOrShowControl("PleaseWaitMessage", false);
                    HideOrShowControl("SPDisable", true);
                    HideOrShowControl("SPEnable", false);
                    yesCntrl.Visible = true;
                    noCntrl.Visible = true;
                    this.Optionvalue = 0;
                }
                // Also reached for integers other than 0 and 1; in that case no text changes, but
                // Next is still offered.
                Wizard.IsWidgetEnabled = true;
                Wizard.SetActionButtonState(MethodPageButtonState.Next);

            });

        }


        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
                return;
            // The Yes and No choices come from the bindable items, keyed by the button names.
            var dataCollection = (Controller as WidgetController).BindableItemCollection;
            if (dataCollection == null)
            {
                _Log.Error("SPOptionPage::OnNext:dataCollection is null");
                return;
            }

            // Optionvalue 1 (currently enabled) writes 0, and 0 writes 1.
            var writeCollection = new ItemValueCollection() { };
            if (Optionvalue == 1)
            {
                writeCollection = new ItemValueCollection
                {
                    new ItemValue("USB_PORT_EN",0)
                };
            }
            else if (Optionvalue == 0)
            {
                writeCollection = new ItemValueCollection
                {
                    new ItemValue("USB_PORT_EN",1)
                 };
            }

            // The comparison is with the string "True", which is what a boolean true gives from
            // ToString.
            if (dataCollection.Contains("btn_Yes") && dataCollection["btn_Yes"].UserValue != null && dataCollection["btn_Yes"].UserValue.ToString() == "True")
            {

                Controller.WriteAsync(new OperationContext() { Priority = Priorities.Normal }, writeCollection, spOptionResponse =>
                {
                    if (Wizard == null || Controller == null || Controller.Device == null)
                        return;
                    // A missing response or a missing USB_PORT_EN result goes to the abort page.
                    if (spOptionResponse == null || spOptionResponse.ResultCollection == null || !spOptionResponse.ResultCollection.Contains("USB_PORT_EN"))
                    {
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback.Invoke();
                        return;
                    }

                    if (spOptionResponse.ResultCollection.Contains("USB_PORT_EN"))
                    {
                        // The status of the written item, not the overall response status, decides
                        // failure.
                        if (StatusCode.IsError(spOptionResponse.ResultCollection["USB_PORT_EN"].StatusCode))
                        {
                            _Log.Error("SP_Option::OnNext:Failed to write Device");
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback.Invoke();
                            return;
                        }
                        else
                        {
                            // The page follows the new state: if the port was enabled (1) and 0
                            // was written, the disable description follows.
                            if (Optionvalue == 1)
                                Wizard.AddMethodPage("SPDisableDescriptionPage");
                            else if (Optionvalue == 0)
                                Wizard.AddMethodPage("SPEnableDescriptionPage");
                            else
                                Wizard.AddMethodPage("BadStatusAbortPage");

                            callback.Invoke();
                            return;

                        }


                    }
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback.Invoke();
                });
            }
            else if (dataCollection.Contains("btn_No") && dataCollection["btn_No"].UserValue != null && dataCollection["btn_No"].UserValue.ToString() == "True")
            {
                // With No, nothing is written, so the page describes the current state: a stored 1
                // leads to the enable description.
                if (Optionvalue == 1)
                    Wizard.AddMethodPage("SPEnableDescriptionPage");
                else if (Optionvalue == 0)
                    Wizard.AddMethodPage("SPDisableDescriptionPage");
                else
                    Wizard.AddMethodPage("BadStatusAbortPage");

                callback.Invoke();
                return;
            }
        }

        /// <summary>
        /// Changes visibility only for StaticTextBlock controls; a missing name or another control
        /// type is ignored.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            var control = Controller.GetControl(name);
            if (control != null)
            {
                var statictextblock = control as StaticTextBlock;
                if (statictextblock != null)
                {
                    statictextblock.Visible = status;
                }
            }
        }
    }
}
