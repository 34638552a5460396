/*
 * Finishes the discrete-event page by writing any pending hot items and returning to the event
 * navigation page. With nothing dirty, it queues that page at once. After a successful write, it
 * first clears the hot items and the wizard's pages; a failed write queues the bad-status abort
 * page instead.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// ConfigureEventsDiscreteEvents Class
    /// </summary>
    public class ConfigureEventsDiscreteEvents : MethodPage
    {
        /// <summary>
        /// ConfigureEventsDiscreteEvents call back method
        /// </summary>
        private LoadNextCallback _callback;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureEventsDiscreteEvents"/> class.
        /// ConfigureEventsDiscreteEvents constructor
        /// </summary>
        /// <param name="logger">Logger object</param>
        public ConfigureEventsDiscreteEvents(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Method called when Further Page navigation happens
        /// </summary>
        /// <param name="callback">Callback method</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (null == this.Controller || null == this.Wizard)
            {
                _Log.Error("ConfigureEventsDiscreteEvents::Controller or Wizard is Null", LogType.Application);
                return;
            }

            // Buttons stay disabled until a page is queued. The early returns in the write
            // callback leave them disabled.
            this.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            // IsDirty decides whether anything has to be sent to the device before leaving the
            // page.
            if (this.Controller.IsDirty)
            {
                this.Controller.WriteHotItemsAsync(Priorities.Low, (WriteResponse writeResponse) =>
                    {
                        if (null == this.Controller || null == this.Wizard)
                        {
                            return;
                        }

                        // A missing reply or result collection returns silently, without logging
                        // and without invoking the callback.
                        if (null == writeResponse || null == writeResponse.ResultCollection)
                        {
                            return;
                        }

                        // A write error skips the clearing below, so hot items and the page queue
                        // stay as they were when the abort page is added.
                        if (StatusCode.IsError(writeResponse.Status))
                        {
                            _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value", LogType.Application);
                            this.Wizard.AddMethodPage("BadStatusAbortPage");
                            callback.Invoke();
                            return;
                        }

                        // Hot items are cleared only once the write has succeeded. The wizard's
                        // pages are then removed before the navigation page is added.
                        this.Controller.ClearAllHotItems();
                        this.Wizard.RemoveAllPages();
                        if (null != this.Wizard)
                        {
                            this.Wizard.AddMethodPage("ConfigureEventsNavigateToCongigureEventsPage");
                            callback.Invoke();
                        }
                    });
            }
            else
            {
                // With nothing pending, there is no write and no clearing of hot items or pages,
                // and the navigation page is queued directly.
                this.Wizard.AddMethodPage("ConfigureEventsNavigateToCongigureEventsPage");
                callback.Invoke();
            }
        }

        /// <summary>
        /// Controls the Visiblity of Controls
        /// </summary>
        /// <param name="name">Name of the control which is needed to hide or show</param>
        /// <param name="status">define that control is displayed or not</param>
        private void HideOrShowControl(string name, bool status)
        {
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
