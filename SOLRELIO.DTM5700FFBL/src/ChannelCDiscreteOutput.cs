/*
 * Runs the wizard page for the DO_VAR, DO_POLARITY and DO_FLT_ACT items. Entering or re-entering
 * reads all three from the device. If no "ProcessAbort" object is stored, it loads them into their
 * data items, enables the widgets and offers Finish. On Next it parses DO_VAR as an integer and
 * writes the three user values in one request, then branches in the write callback. A DO_VAR of
 * 101 clears the controller's hot items and queues "ChannelCDiscreteFlowSwithPage". Any other
 * value completes the method, either directly or, when a "blockmodeVal" object exists, after a
 * ChangeBlockModeStatus request whose result chooses the final page.
 */
using System.Collections.ObjectModel;

using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Util;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// MethodPage class for Channel C Discrete Output method
    /// </summary>
    public class ChannelCDiscreteOutput : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the ChannelCDiscreteOutput class
        /// </summary>
        public ChannelCDiscreteOutput(ILogger logger) : base(logger)
        {
            // Kept so OnNext can pass the same logger to ChangeBlockModeStatus. Logging here goes
            // through the inherited _Log.
            _Logger = logger;
        }

        /// <summary>
        /// Enter call back event handling
        /// </summary>
        public override void Enter()
        {
            // Enter only performs the read. The button state changes from the read's callback.
            ReadDiscreteOutputVariables();
        }

        /// <summary>
        /// Logger handed to the ChangeBlockModeStatus helper in OnNext.
        /// </summary>
        private ILogger _Logger;

        /// <summary>
        /// OnNext call back event handling
        /// </summary>
        /// <param name="callback">Load next callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Holds DO_VAR parsed as an integer. The write lambda captures it to pick the next
            // page, so it must be set before WriteAsync is called.
            int variableVal = 0;
            if (Controller == null)
            {
                return;
            }

            // Read before the write so the callback's block-mode branch uses the value stored when
            // Next was pressed. A null value skips the block-mode request.
            var BlockModeVal = Controller.GetObject("blockmodeVal");
            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);

            // Each item is cast with as to EnumDataItem. An item of another type gives null and is
            // handled exactly like a missing item: logged, no write, no callback.
            EnumDataItem diSourceitem = Controller.GetItem("DO_VAR") as EnumDataItem;
            if (diSourceitem == null || diSourceitem.UserValue == null)
            {
                _Log.Error("ChannelCDiscreteOutput :: OnNext : disSourceitem or disSourceitem.UserValue is Null.");
                return;
            }

            EnumDataItem polarityitem = Controller.GetItem("DO_POLARITY") as EnumDataItem;
            if (polarityitem == null || polarityitem.UserValue == null)
            {
                _Log.Error("ChannelCDiscreteOutput :: OnNext : polarityitem or polarityitem.UserValue is Null.");
                return;
            }

            EnumDataItem faultActionitem = Controller.GetItem("DO_FLT_ACT") as EnumDataItem;
            if (faultActionitem == null || faultActionitem.UserValue == null)
            {
                _Log.Error("ChannelCDiscreteOutput :: OnNext : faultActionitem or faultActionitem.UserValue is Null.");
                return;
            }

            // UserValue is converted to text and parsed. Text that is not an integer is logged and
            // stops Next before anything is written. For example, a UserValue whose text is "101"
            // gives variableVal 101, which later takes the extra-page branch.
            if (!int.TryParse(diSourceitem.UserValue.ToString(), out variableVal))
            {
                _Log.Error("ChannelCDiscreteOutput :: OnNext : Failed to convert the diSourceitem.UserValue.");
                return;
            }

            // Widgets and buttons are disabled so the values cannot change or be resubmitted while
            // the write is pending.
            Wizard.IsWidgetEnabled = false;
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            ItemValueCollection valueToWrite = new ItemValueCollection();
            // The original UserValue objects are written; the parsed integer is used only for
            // branching.
            valueToWrite.Add(new ItemValue("DO_VAR", diSourceitem.UserValue));
            valueToWrite.Add(new ItemValue("DO_POLARITY", polarityitem.UserValue));
            valueToWrite.Add(new ItemValue("DO_FLT_ACT", faultActionitem.UserValue));

            // The write carries the session ID. Every next-page decision happens in this lambda,
            // after the write status is known.
            Controller.WriteAsync(new OperationContext { OperationMode = OperationMode.Online, SessionID = Controller.SessionID, Priority = Priorities.Normal },
                                valueToWrite, (SOLRELIO.Client.WriteResponse writeResponse) =>
                                    {
                                        // The page may be gone once the write completes, so both
                                        // references are checked again.
                                        if (Controller == null || Wizard == null)
                                        {
                                            return;
                                        }
                                        if (writeResponse == null || writeResponse.ResultCollection == null)
                                        {
                                            _Log.Error("ChannelCDiscreteFlowSwitch :: Enter : readresponse or  readresponse.ResultCollection is Null.");
                                            return;
                                        }
                                        
                                        // A failed write queues AbortPage and moves on, without
                                        // clearing pages queued earlier.
                                        if (StatusCode.IsError(writeResponse.Status))
                                        {
                                            _Log.Error(string.Format("ChannelCAssignment :: Enter : Write is Failed, Response code : {0}", writeResponse.Status.Code));
                                            Wizard.AddMethodPage("AbortPage");
                                            callback();
                                            return;
                                        }

                                        // Only the exact value 101 leads to the extra page. For
                                        // example, DO_VAR 101 clears the hot items and queues the
                                        // flow switch page, while DO_VAR 0 falls to the completion
                                        // branch. ClearAllHotItems runs before the page is queued.
                                        if (variableVal == 101)
                                        {                                            
                                            Controller.ClearAllHotItems();                                            
                                            Wizard.AddMethodPage("ChannelCDiscreteFlowSwithPage");
                                            callback();
                                        }
                                        else
                                        {                                            
                                            // With no "blockmodeVal" object the method completes
                                            // without a block-mode request.
                                            if (BlockModeVal == null)
                                            {
                                                Wizard.AddMethodPage("MethodCompletePage");
                                                callback();
                                            }
                                            else
                                            {
                                                if (changeBlockModeStatus != null)
                                                {
                                                    // Layout1 is hidden and Layout4 shown while the
                                                    // block-mode request runs.
                                                    HideOrShowControl("Layout1", false);
                                                    HideOrShowControl("Layout4", true);                                                    

                                                    // The reported bool chooses MethodCompletePage or
                                                    // NotAbleToSetAutoPage, and callback is invoked from
                                                    // this delegate. Queued pages are not cleared first
                                                    // on this path.
                                                    changeBlockModeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                                                    {
                                                        if (Controller == null || Wizard == null)
                                                        {
                                                            return;
                                                        }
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
                                                    }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());    
                                                }                                                                                            
                                            }
                                        }
                                    });
        }

        /// <summary>
        /// OnBack call back event handling
        /// </summary>
        public override void OnBack()
        {
            // Only the base back handling runs here.
            base.OnBack();
        }

        /// <summary>
        /// ReEnter call back event handling
        /// </summary>
        public override void ReEnter()
        {
            // Re-reads the three items, then removes the page an earlier Next may have queued. The
            // next Next decides again from DO_VAR.
            ReadDiscreteOutputVariables();
            Wizard.RemovePage("ChannelCDiscreteFlowSwithPage");
        }

        /// <summary>
        /// This Method is used to hide or show a control
        /// </summary>
        /// <param name="name">Name of the control</param>
        /// <param name="status">Status of the Visible property</param>
        private void HideOrShowControl(string name, bool status)
        {
            // The control is looked up by name through the controller. An unknown name changes
            // nothing.
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                IControl layout = control;
                if (layout != null)
                {
                    layout.Visible = status;
                }
            }
        }

        /// <summary>
        /// This method is used to read the Discratee Output variables
        /// </summary>
        private void ReadDiscreteOutputVariables()
        {
            // Without a controller nothing is read and the button state is left as it was.
            if (Controller == null)
            {
                return;
            }

            // The buttons are disabled until the read succeeds. This method does not re-enable
            // them after a null or failed response.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Clear();

            //Add the variables for reads
            itemCollection.Add(new Item("DO_VAR"));
            itemCollection.Add(new Item("DO_POLARITY"));
            itemCollection.Add(new Item("DO_FLT_ACT"));

            // All three items are requested in one online read carrying the session ID.
            Controller.ReadAsync(new OperationContext { SessionID = Controller.SessionID, OperationMode = OperationMode.Online },
                                    itemCollection, (ReadResponse readResponse) =>
                                    {
                                        if (Controller == null || Wizard == null)
                                        {
                                            return;
                                        }
                                        if (readResponse == null || readResponse.ResultCollection == null)
                                        {
                                            _Log.Error("ChannelCAssignment :: Enter : readresponse or  readresponse.ResultCollection is Null.");
                                            return;
                                        }

                                        if (StatusCode.IsError(readResponse.Status))
                                        {
                                            _Log.Error(string.Format("ChannelCAssignment :: Enter : Read is Failed, Response code : {0}", readResponse.Status.Code));
                                            return;
                                        }

                                        // Results are applied only when no "ProcessAbort" object
                                        // is stored. Otherwise the widgets and buttons are not
                                        // touched here.
                                        object processAbort = Controller.GetObject("ProcessAbort");
                                        if (processAbort == null)
                                        {
                                            // Each result is matched to a data item by Name and
                                            // passed in through SetDeviceValue. Null results and
                                            // names with no item are skipped.
                                            foreach (ItemValueResult itemValueResult in (Collection<ItemValueResult>)readResponse.ResultCollection)
                                            {
                                                if (itemValueResult != null && Controller != null)
                                                {
                                                    Controls.DataItem widgetControl = Controller.GetItem((itemValueResult).Name);
                                                    if (widgetControl != null)
                                                    {
                                                        widgetControl.SetDeviceValue(itemValueResult);
                                                    }
                                                }
                                            }
                                            Wizard.IsWidgetEnabled = true;
                                            // Finish is shown here, while OnNext still picks
                                            // further pages from DO_VAR.
                                            Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                                        }
                                    });
        }
    }
}
