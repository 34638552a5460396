/*
 * Lets the user pick one of five discrete events and writes its zero-based index to
 * DIS_EVENT_INDEX on the device. Enter enables the widgets and the Next button. OnNext disables
 * the buttons, swaps the visible layout and builds the write from the selected button. On success
 * it removes the wizard's pages and queues the set-point option page, while a write error queues
 * the bad-status abort page.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using System;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// ConfigureEventsSelectEventOption Class
    /// </summary>
    public class ConfigureEventsSelectEventOption : MethodPage
    {
        /// <summary>
        /// Holds the items to write
        /// </summary>
        private ItemValueCollection itemToWrite;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureEventsSelectEventOption"/> class.
        /// ConfigureEventsSelectEventOption Constructor
        /// </summary>
        /// <param name="logger">Logger object</param>
        public ConfigureEventsSelectEventOption(ILogger logger)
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
                _Log.Error("ConfigureEventsSelectEventOption::Controller is null", LogType.Application);
                return;
            }

            // Widgets are enabled and Next is offered so that a selection can be made and
            // submitted.
            this.Wizard.IsWidgetEnabled = true;
            this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// Method called when Further Page navigation happens
        /// </summary>
        /// <param name="callback">Callback method</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Device is checked along with Controller and Wizard, since OnNext writes to the
            // device online.
            if (null == this.Controller || null == this.Controller.Device || null == this.Wizard)
            {
                _Log.Error("ConfigureEventsSelectEventOption: Controller is null", LogType.Application);
                return;
            }

            // Buttons are disabled and Pagelayout is replaced by Pagelayout_2 before the write
            // starts. If the bindable items are missing, the page returns in this state without
            // navigating.
            this.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            this.HideOrShowControl("Pagelayout", false);
            this.HideOrShowControl("Pagelayout_2", true);

            // Writing the Value to the Data Item
            DataItemCollection bindableItemCollection = this.Controller.BindableItemCollection;
            if (null == bindableItemCollection)
            {
                _Log.Error("ConfigureTotalizersAndInventoriesSelectOption:OnNext:Failed to navigate, BindableItemCollection is null", LogType.Application);
                return;
            }

            // A fresh collection is built on each OnNext, so only the current selection is
            // written.
            this.itemToWrite = new ItemValueCollection();
            // All five buttons must be present. If any is missing, nothing is written and the
            // callback is never invoked.
            if (bindableItemCollection.Contains("DiscreteEvent_1_Btn") && bindableItemCollection.Contains("DiscreteEvent_2_Btn") && bindableItemCollection.Contains("DiscreteEvent_3_Btn") && bindableItemCollection.Contains("DiscreteEvent_4_Btn") && bindableItemCollection.Contains("DiscreteEvent_5_Btn"))
            {
                // Buttons are tested in order, and the first whose user value reads "True" wins:
                // button 1 writes index 0 and button 3 writes index 2. If none reads "True", the
                // collection stays empty and the write below still runs with it.
                if (bindableItemCollection.Contains("DiscreteEvent_1_Btn") && bindableItemCollection["DiscreteEvent_1_Btn"].UserValue != null && bindableItemCollection["DiscreteEvent_1_Btn"].UserValue.ToString() == "True")
                {
                    this.itemToWrite.Add(new ItemValue("DIS_EVENT_INDEX", 0));
                }
                else if (bindableItemCollection.Contains("DiscreteEvent_2_Btn") && bindableItemCollection["DiscreteEvent_2_Btn"].UserValue != null && bindableItemCollection["DiscreteEvent_2_Btn"].UserValue.ToString() == "True")
                {
                    this.itemToWrite.Add(new ItemValue("DIS_EVENT_INDEX", 1));
                }
                else if (bindableItemCollection.Contains("DiscreteEvent_3_Btn") && bindableItemCollection["DiscreteEvent_3_Btn"].UserValue != null && bindableItemCollection["DiscreteEvent_3_Btn"].UserValue.ToString() == "True")
                {
                    this.itemToWrite.Add(new ItemValue("DIS_EVENT_INDEX", 2));
                }
                else if (bindableItemCollection.Contains("DiscreteEvent_4_Btn") && bindableItemCollection["DiscreteEvent_4_Btn"].UserValue != null && bindableItemCollection["DiscreteEvent_4_Btn"].UserValue.ToString() == "True")
                {
                    this.itemToWrite.Add(new ItemValue("DIS_EVENT_INDEX", 3));
                }
                else if (bindableItemCollection.Contains("DiscreteEvent_5_Btn") && bindableItemCollection["DiscreteEvent_5_Btn"].UserValue != null && bindableItemCollection["DiscreteEvent_5_Btn"].UserValue.ToString() == "True")
                {
                    this.itemToWrite.Add(new ItemValue("DIS_EVENT_INDEX", 4));
                }

                // The write goes online at low priority, and its callback decides the next page.
                this.Controller.WriteAsync(new OperationContext { OperationMode = OperationMode.Online, Priority = SOLRELIO.Core.Priorities.Low }, this.itemToWrite, (WriteResponse writeResponse) =>
                {
                    // A missing reply, result collection, Controller or Wizard ends the callback
                    // with the buttons still disabled and no page queued.
                    if (null == writeResponse || null == writeResponse.ResultCollection || null == this.Controller || null == this.Wizard)
                    {
                        return;
                    }

                    // On a write error, the abort page is queued without removing earlier pages.
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value", LogType.Application);
                        this.Wizard.AddMethodPage("BadStatusAbortPage");
                        callback.Invoke();
                        return;
                    }

                    // After a successful write, the wizard's pages are removed; only then is the
                    // set-point option page added and the callback invoked.
                    this.Wizard.RemoveAllPages();

                    if (null != this.Wizard)
                    {
                        this.Wizard.AddMethodPage("ConfigureEventsSelectSetPointOptionPage");
                        callback.Invoke();
                    }
                });
            }
        }

        /// <summary>
        /// Controls the Visiblity of Controls
        /// </summary>
        /// <param name="name">Name of the control which is needed to hide or show</param>
        /// <param name="status">define that control is displayed or not</param>
        private void HideOrShowControl(string name, bool status)
        {
            // Looks the control up by name and sets Visible on it; unknown names are ignored.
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
