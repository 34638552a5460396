/*
 * Reads EN_LD_OPTIMIZATION when the page is entered and shows the description that matches its
 * state. Enter disables the action buttons and shows the please-wait message. It then reads the
 * parameter asynchronously. A value of 1 shows the "DisableDescriptionMessage" control, and any
 * other integer shows "EnableDescriptionMessage". After that the widget is enabled and Next is
 * offered.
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
    internal class LD_DescriptionPage : MethodPage
    {
        /// <summary>
        /// Holds whether the last read value parsed as an integer.
        /// </summary>
        private bool _Result;
        /// <summary>
        /// Parsed EN_LD_OPTIMIZATION value, set inside the read callback.
        /// </summary>
        private int value;

        public LD_DescriptionPage(ILogger logger): base(logger)
       {

       }

        public override void Enter()
       {
           if (Controller == null || Controller.Device == null || Wizard == null)
               return;
            // Action buttons stay hidden and waiting until the read returns; a read that fails
            // offers only Cancel.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            var message_LDEnabled = Controller.GetControl("DisableDescriptionMessage");
            var message_LDDisabled = Controller.GetControl("EnableDescriptionMessage"); 
            var message_Loading = Controller.GetControl("PleaseWaitMessage");
            
            // All three message controls must exist because the callback switches between them.
            if (message_LDEnabled == null || message_LDDisabled == null || message_Loading == null)
                return;
            
            message_Loading.Visible = true;
            
            var readCollection = new ItemCollection { new Item("EN_LD_OPTIMIZATION") };
            if (readCollection == null)
                return;
            Controller.ReadAsync(new OperationContext(), readCollection, readResponse =>
            {

                // Any null piece or error status ends with only Cancel offered, and the
                // please-wait message stays visible.
                if (readResponse == null || StatusCode.IsError(readResponse.Status) || readResponse.ResultCollection == null || readResponse.ResultCollection["EN_LD_OPTIMIZATION"].Value == null)
                {
                    _Log.Error("LD_DescriptionPage::Enter:Response or ResultCollection is null"); 
                    if (Wizard != null)
                        Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                    return;}

                if (Wizard == null)
                    return;

                if (readResponse.ResultCollection.Contains("EN_LD_OPTIMIZATION") && readResponse.ResultCollection["EN_LD_OPTIMIZATION"].Value != null)
                {
                    // For example, a value of "1" parses to 1, while a non-numeric value fails and
                    // leaves only Cancel.
                    _Result = int.TryParse(readResponse.ResultCollection["EN_LD_OPTIMIZATION"].Value.ToString(), out value);
                    if (!_Result)
                    {
                        _Log.Error("LD_DescriptionPage::Enter:Fail to parse blockInstance value."); 
                        Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                        return;
                    }
                    // Only exactly 1 counts as enabled; 0 or any other integer shows the enable
                    // description.
                    if (value == 1)
                    {
                        message_Loading.Visible = false;
                        message_LDDisabled.Visible = false;
                        message_LDEnabled.Visible = true;
                    }
                    else
                    {
                        message_Loading.Visible = false;
                        message_LDEnabled.Visible = false;
                        message_LDDisabled.Visible = true;
                    }
                }
               
                // Reached after any successful parse, so Next becomes available in both display
                // branches.
                Wizard.IsWidgetEnabled = true;
                Wizard.SetActionButtonState(MethodPageButtonState.Next);
                
            });
            
       }
    }
}
