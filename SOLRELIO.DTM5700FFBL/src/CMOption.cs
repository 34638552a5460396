/*
 * Asks the user whether to change the CM_CURVE_LOCK setting and, on Yes, writes the opposite of
 * the value that was read. Enter disables the action button and reads the lock asynchronously. It
 * then shows CMEnable or CMDisable with the Yes/No buttons and keeps the read value in
 * CMoptionvalue before it re-enables Next. OnNext takes the Yes/No choice from the controller's
 * bindable items. Yes writes the inverted lock and routes to CMEnableDiableDescriptionPage or
 * BadStatusAbortPage by the item's write status. No writes nothing and routes by the shared
 * blockmodeVal object, as CMEnableDisableDescription does.
 */
using System;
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
    /// <summary>
    /// CMOption
    /// </summary>
    public class CMOption : MethodPage
    {
        #region Private Member Variables
        /// <summary>
        /// Instance of the logger
        /// </summary>
        private ILogger _Logger;

        /// <summary>
        /// Read value 1
        /// </summary>
        private bool _Result;

        /// <summary>
        /// Read value
        /// </summary>
        private int value;

        /// <summary>
        /// Enable/Disable Radio Button Value
        /// </summary>
        private int CMoptionvalue;

        /// <summary>
        /// Device Mode value(8,16,32)
        /// </summary>
        private int deviceModeValue;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CMOption" /> class
        /// </summary>
        /// <param name="logger">Instance of the logger</param>
        /// <exception cref="ArgumentNullException">This exception is encountered when invalid parameters are passed to the method</exception>
        public CMOption(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// On Page Load
        /// </summary>
        public override void Enter()
        {
            // Without a controller, device or wizard nothing is set up, so the button states are
            // left unchanged.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                return;
            }

            ////Disable Action Button untill the flow is finished.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            // Both buttons must exist before the read starts, because the callback uses these
            // references directly to show them.
            IControl yesCntrl = Controller.GetControl("btn_Yes");
            IControl noCntrl = Controller.GetControl("btn_No");
            if (yesCntrl == null || noCntrl == null)
            {
                return;
            }

            ItemCollection items = new ItemCollection();
            items.Add(new SOLRELIO.Data.Item("CM_CURVE_LOCK"));

            if (items == null || items.Count <= 0)
            {
                return;
            }
  
            // Reads the lock state asynchronously; the action button stays disabled until the
            // callback re-enables it, or offers only Cancel when no lock state could be read.
            Controller.ReadAsync(new OperationContext(), items, delegate(ReadResponse readResponse) 
            {
                // The callback runs later, so the wizard, controller and device are checked again
                // before use.
                if (Wizard == null || Controller == null || Controller.Device == null)
                {
                    return;
                }

                // An error status also counts as failure here; any failure offers only Cancel,
                // since there is no lock value to act on.
                if (readResponse == null || StatusCode.IsError(readResponse.Status) || readResponse.ResultCollection == null || !readResponse.ResultCollection.Contains("CM_CURVE_LOCK") || readResponse.ResultCollection["CM_CURVE_LOCK"].Value == null)
                {
                    _Log.Error("CMOption::Enter:Response or ResultCollection is null", LogType.Application);
                    Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                    return;
                }

                // The value is parsed from its string form; text that is not an integer also
                // leaves only Cancel.
                _Result = Int32.TryParse(readResponse.ResultCollection["CM_CURVE_LOCK"].Value.ToString(), out value);
                if (!_Result)
                {
                    _Log.Error("CMOption::Enter:Fail to parse blockInstance value.", LogType.Application);
                    Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                    return;
                }

                // CMoptionvalue keeps the read value for OnNext. A value other than 0 or 1 leaves
                // it at its earlier value, which is 0 on a new page, and leaves the buttons as
                // they were, while Next is still enabled below.
                if (value == 1)
                {
                    HideOrShowControl("CMEnable", true);
                    HideOrShowControl("CMDisable", false);
                    HideOrShowControl("PleaseWaitMessage", false);
                    yesCntrl.Visible = true;
                    noCntrl.Visible = true;
                    CMoptionvalue = 1;
                }
                else if(value == 0)
                {
                    HideOrShowControl("CMEnable", false);
                    HideOrShowControl("CMDisable", true);
                    HideOrShowControl("PleaseWaitMessage", false);
                    yesCntrl.Visible=true;
                    noCntrl.Visible=true; 
                    CMoptionvalue = 0;
                }                         

                ////Enable Action Button again to carry on the flow.
                Wizard.IsWidgetEnabled = true;
                Wizard.SetActionButtonState(MethodPageButtonState.Next);
            });           
        }

        /// <summary>
        /// Fires when Next action button is used 
        /// </summary>
        /// <param name="callback">The instance of the callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                return;
            }

            // The Yes and No buttons report their choice through user values in this bindable item
            // collection.
            DataItemCollection items = (Controller as WidgetController).BindableItemCollection;
            if (items == null)
            {
                _Log.Error("CMOption::OnNext:dataCollection is null", LogType.Application);
                return;
            }

            // The write inverts the read: a read of 1 writes 0 and a read of 0 writes 1.
            ItemValueCollection itemsToWrite = new ItemValueCollection();
            if (CMoptionvalue == 1)
            {
                itemsToWrite.Add(new ItemValue("CM_CURVE_LOCK", 0));
            }
            else if (CMoptionvalue == 0)
            {
                itemsToWrite.Add(new ItemValue("CM_CURVE_LOCK", 1)); 
            }

            ////if condition for Enable 
            if (items.Contains("btn_Yes") && items["btn_Yes"].UserValue != null && items["btn_Yes"].UserValue.ToString() == "True")
            {
                // Yes is tested first, against the string "True", and returns after starting the
                // write, so the No branch never runs in the same call.
                Controller.WriteAsync(new OperationContext() { Priority = Priorities.Normal }, itemsToWrite, delegate(WriteResponse cmOptionResponse)
                {
                    if (Wizard == null || Controller == null || Controller.Device == null)
                    {
                        return;
                    }

                    // A missing response, a missing collection or a result without the
                    // CM_CURVE_LOCK entry sends the user to the abort page instead of the
                    // description page.
                    if (cmOptionResponse == null || cmOptionResponse.ResultCollection == null || !cmOptionResponse.ResultCollection.Contains("CM_CURVE_LOCK"))
                    {
                        //// Need ABORT PAGE 
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }

                    if (cmOptionResponse.ResultCollection.Contains("CM_CURVE_LOCK"))
                    {
                        // The per-item status decides the route: an error status queues
                        // BadStatusAbortPage, and any other status queues
                        // CMEnableDiableDescriptionPage.
                        if (StatusCode.IsError(cmOptionResponse.ResultCollection["CM_CURVE_LOCK"].StatusCode))
                        {
                            _Log.Error("CMOption::OnNext:Failed to write Device TB target value", LogType.Application);
                            Wizard.AddMethodPage("BadStatusAbortPage");
                        }
                        else
                        {
                            Wizard.AddMethodPage("CMEnableDiableDescriptionPage");
                        }
                    }
                    else
                    {
                        Wizard.AddMethodPage("BadStatusAbortPage");
                    }
                    callback();
                });
                return;
            }

            // Choosing No writes nothing; the next page depends only on the stored block mode.
            if (items.Contains("btn_No") && items["btn_No"].UserValue != null && items["btn_No"].UserValue.ToString() == "True")
            {
                // No stored mode goes straight to MethodCompletePage.
                object blkmode = Controller.GetObject("blockmodeVal");
                if (blkmode == null)
                {
                    Wizard.AddMethodPage("MethodCompletePage");
                    callback();
                    return;
                }

                bool success = Int32.TryParse(blkmode.ToString(), out deviceModeValue);
                if (success)
                {
                    // For example, a stored ModeAuto routes to CMLockDeviceAutoServicePage, and
                    // every other parsed mode routes to MethodCompletePage.
                    if (deviceModeValue == DTM5700FFConstants.ModeAuto)
                    {
                      Wizard.AddMethodPage("CMLockDeviceAutoServicePage");
                    }
                    else
                    {
                      Wizard.AddMethodPage("MethodCompletePage");
                    }
                  callback();
                }
            }
        }

        /// <summary>
        /// Hides/Shows the control
        /// </summary>
        /// <param name="name">Name of the control</param>
        /// <param name="status">Hide/Show</param>
        private void HideOrShowControl(string name, bool status)
        {
            // Only StaticTextBlock controls are toggled; an unknown name or another control type
            // is ignored.
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock textBlockCntrl = control as StaticTextBlock;

                if (textBlockCntrl != null)
                {
                    textBlockCntrl.Visible = status;
                }
            }
        }
    }
}
