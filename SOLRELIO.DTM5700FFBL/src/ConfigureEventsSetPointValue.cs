/*
 * Shows the set-point entry page for the selected discrete event and writes the user's edits back.
 * Enter reads, in one request, the totalizer and inventory sources, the flow unit strings and the
 * event's PV, action and set points. It shows set point B only for actions 2 and 3, copies each
 * read value into the controller's matching data item, then swaps the waiting layout for the
 * variables layout. OnNext rejects invalid hot items with the bad-status abort page, writes dirty
 * items and moves to the discrete-events page.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using System;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// ConfigureEventsSetPointValue Class
    /// </summary>
    public class ConfigureEventsSetPointValue : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureEventsSetPointValue"/> class.
        /// ConfigureEventsSetPointValue Constructor
        /// </summary>
        /// <param name="logger">Logger object</param>
        public ConfigureEventsSetPointValue(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Method called when Page is Entered
        /// </summary>
        public override void Enter()
        {
            if (this.Controller == null || this.Wizard == null)
            {
                _Log.Error("ConfigureEventsSetPointValue::Controller or Wizard is Null", LogType.Application);
                return;
            }

            // Buttons stay disabled until the read has filled the page. Any failure in the read
            // callback returns and leaves them disabled.
            this.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            // All values the page needs are requested in one read. Each returned name that matches
            // a data item is copied into it below.
            ItemCollection tempItems = new ItemCollection();
            tempItems.Add(new Item("CFG_TOT1_SRC"));
            tempItems.Add(new Item("CFG_TOT2_SRC"));
            tempItems.Add(new Item("CFG_TOT3_SRC"));
            tempItems.Add(new Item("CFG_TOT4_SRC"));
            tempItems.Add(new Item("CFG_TOT5_SRC"));
            tempItems.Add(new Item("CFG_TOT6_SRC"));
            tempItems.Add(new Item("CFG_TOT7_SRC"));
            tempItems.Add(new Item("CFG_INV1_SRC"));
            tempItems.Add(new Item("CFG_INV2_SRC"));
            tempItems.Add(new Item("CFG_INV3_SRC"));
            tempItems.Add(new Item("CFG_INV4_SRC"));
            tempItems.Add(new Item("CFG_INV5_SRC"));
            tempItems.Add(new Item("CFG_INV6_SRC"));
            tempItems.Add(new Item("CFG_INV7_SRC"));
            tempItems.Add(new Item("MFLOW_SPL_UNIT_STR"));
            tempItems.Add(new Item("MFLOW_TOTINV_SPL_UNIT_STR"));
            tempItems.Add(new Item("VFLOW_TOTINV_SPL_UNIT_STR"));
            tempItems.Add(new Item("VFLOW_SPL_UNIT_STR"));
            tempItems.Add(new Item("GSV_FLOWTEXT"));
            tempItems.Add(new Item("GSV_TOTINV_SPL_UNIT_STR"));
            tempItems.Add(new Item("CM_CONC_SPEC_TEXT"));
            tempItems.Add(new Item("DIS_ENENT_UNITS"));
            tempItems.Add(new Item("DIS_EVENT_PV"));
            tempItems.Add(new Item("DIS_EVENT_ACTION"));
            tempItems.Add(new Item("DIS_EVENT_SETPOINTA"));
            tempItems.Add(new Item("DIS_EVENT_SETPOINTB"));

            // The callback re-checks Controller and Wizard because it runs when the read
            // completes.
            this.Controller.ReadAsync(new OperationContext(), tempItems, (ReadResponse readResponse) =>
            {
                if (null == this.Controller || null == this.Wizard)
                {
                    _Log.Error("ConfigureEventsSetPointValue :: Enter : Controller or Wizard is Null.", LogType.Application);
                    return;
                }

                // A null reply or result collection is logged and leaves the page in its waiting
                // layout.
                if (null == readResponse || null == readResponse.ResultCollection)
                {
                    _Log.Error("ConfigureEventsSetPointValue :: Enter : readresponse or readResponse.ResultCollection is Null.", LogType.Application);
                    return;
                }

                // The status code is included in the log so the failing read can be identified.
                if (StatusCode.IsError(readResponse.Status.Code))
                {
                    _Log.Error("ConfigureEventsSetPointValue :: Enter : Read is Failed ,Response code : " + readResponse.Status.Code, LogType.Application);
                    return;
                }

                // The action decides whether set point B is visible, so a null action stops here
                // before any value is copied or the layout is swapped.
                if (null == readResponse.ResultCollection["DIS_EVENT_ACTION"].Value)
                {
                    _Log.Error("ConfigureEventsSetPointValue :: Enter : DIS_EVENT_ACTION Value is Null.", LogType.Application);
                    return;
                }

                int value;
                bool result = Int32.TryParse(readResponse.ResultCollection["DIS_EVENT_ACTION"].Value.ToString(), out value);

                if (result)
                {
                    // Actions 2 and 3 show DIS_EVENT_SETPOINTB; action 1, for example, hides it.
                    // If the action text does not parse, its visibility is left unchanged.
                    switch (value)
                    {
                        case 2:
                        case 3:
                            {
                                IControl temp = this.Controller.GetControl("DIS_EVENT_SETPOINTB");
                                if (null != temp)
                                {
                                    temp.Visible = true;
                                }
                            }

                            break;
                        default:
                            IControl tempItem =
                            this.Controller.GetControl("DIS_EVENT_SETPOINTB");
                            if (null != tempItem)
                            {
                                tempItem.Visible = false;
                            }

                            break;
                    }
                }

                // Each result is copied into the data item of the same name through
                // SetDeviceValue; results without a matching item are skipped.
                foreach (ItemValueResult item in readResponse.ResultCollection)
                {
                    if ((null != this.Controller) && (null != item))
                    {
                        DataItem tempItem = this.Controller.GetItem(item.Name);
                        if (tempItem != null)
                        {
                            tempItem.SetDeviceValue(item);
                        }
                    }
                }

                // Only after the values are in place is the waiting layout hidden, the variables
                // layout shown and Next enabled.
                this.HideOrShowControl("Pagelayout_2", false);
                this.HideOrShowControl("Layout_Variables", true);
                this.Wizard.IsWidgetEnabled = true;
                this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
            });
        }

        /// <summary>
        /// Method called when Further Page navigation happens
        /// </summary>
        /// <param name="callback">Callback method</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (null == this.Controller || null == this.Wizard)
            {
                _Log.Error("ConfigureEventsSetPointValue::Controller is Null", LogType.Application);
                return;
            }

            // Invalid hot items are checked before anything is written. When present, the wizard's
            // pages are removed and the abort page becomes the next page.
            bool value = this.Controller.IsInValidHotItemsExist();

            if (value)
            {
                this.Wizard.RemoveAllPages();

                if (null == this.Wizard)
                {
                    _Log.Error("ConfigureEventsSetPointValue :: OnNext : Wizard is null.", LogType.Application);
                    return;
                }

                this.Wizard.AddMethodPage("BadStatusAbortPage");
                callback.Invoke();
                return;
            }

            // Only dirty items are written; an unchanged page goes straight to the discrete-events
            // page.
            if (this.Controller.IsDirty)
            {
                this.Controller.WriteHotItemsAsync(Priorities.Low, (WriteResponse writeResponse) =>
                {
                    if (this.Wizard == null || this.Controller == null)
                    {
                        return;
                    }

                    // A missing reply or result collection is logged and ends the callback without
                    // queuing a page.
                    if (null == writeResponse || null == writeResponse.ResultCollection)
                    {
                        _Log.Error("ChangeBlockModeStatus :: OnNext : writeResponse or writeResponse.ResultCollection is Null.", LogType.Application);
                        return;
                    }

                    // A write error queues the abort page without first removing the wizard's
                    // pages, unlike the invalid-item case above.
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error("ChangeBlockModeStatus :: OnNext : Failed to write Device TB target value", LogType.Application);
                        this.Wizard.AddMethodPage("BadStatusAbortPage");
                        callback.Invoke();
                        return;
                    }

                    // A successful write leads to the discrete-events page, the same page as the
                    // unchanged path below.
                    this.Wizard.AddMethodPage("ConfigureEventsDiscreteEventsPage");
                    callback.Invoke();
                });
            }
            else
            {
                this.Wizard.AddMethodPage("ConfigureEventsDiscreteEventsPage");
                callback.Invoke();
            }
        }

        /// <summary>
        /// Method called when Several control needs to be Hide or Show
        /// </summary>
        /// <param name="name">Name of the Control</param>
        /// <param name="status">Display Status</param>
        private void HideOrShowControl(string name, bool status)
        {
            // Unknown control names are ignored, so a missing layout leaves the page as it was.
            IControl currentControl = this.Controller.GetControl(name);
            if (null != currentControl)
            {
                IControl stackLayout = currentControl;
                if (null != stackLayout)
                {
                    stackLayout.Visible = status;
                }
            }
        }
    }
}
