/*
 * Commits the event action chosen on the page, then picks the next page from the event's process
 * variable. The action text is parsed and stored in the controller, and pending hot items are
 * written only when the controller is dirty. After a successful write, or when nothing is dirty, a
 * PV value of 251 routes to the navigate-to-configure-events page and any other integer routes to
 * the set-point page. A failed write queues the bad-status abort page instead.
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
    /// ConfigureEventsConfigureSetPoint Class
    /// </summary>
    public class ConfigureEventsConfigureSetPoint : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureEventsConfigureSetPoint"/> class.
        /// ConfigureEventsConfigureSetPoint COnstructor
        /// </summary>
        /// <param name="logger">Logger object</param>
        public ConfigureEventsConfigureSetPoint(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Method called when Further Page navigation happens
        /// </summary>
        /// <param name="callback">Callback method</param>
        public override void OnNext(LoadNextCallback callback)
        {
            int valueVariable;

            if (null == this.Controller || null == this.Wizard)
            {
                _Log.Error("ConfigureEventsConfigureSetPoint::Controller or Wizard is null", LogType.Application);
                return;
            }

            // Action buttons stay disabled while the page works. Each later branch either queues a
            // page and invokes the callback, or returns and leaves them disabled.
            this.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            DataItem dataitemAction = this.Controller.GetItem("DIS_EVENT_ACTION");
            DataItem dataItemVariable = this.Controller.GetItem("DIS_EVENT_PV");

            // Both items and their user values must exist, because both are parsed below: the
            // action now and the PV after the write.
            if (null == dataitemAction || null == dataitemAction.UserValue || null == dataItemVariable || null == dataItemVariable.UserValue)
            {
                _Log.Error("ConfigureEventsConfigureSetPoint :: dataitemAction or dataitemAction.ResultCollection is Null", LogType.Application);
                return;
            }

            // For example, a user value of "3" parses to 3 and is stored under DIS_EVENT_ACTION.
            // Text that is not an integer skips the store, but the flow continues.
            bool result = Int32.TryParse(dataitemAction.UserValue.ToString(), out valueVariable);
            if (result)
            {
                this.Controller.SetObject("DIS_EVENT_ACTION", valueVariable);
            }

            if (this.Controller.IsDirty)
            {
                // The reply arrives later, so Controller and Wizard are checked again before use.
                // A null reply or result collection returns without invoking the callback.
                this.Controller.WriteHotItemsAsync(Priorities.Low, (WriteResponse writeResponse) =>
                        {
                            if (null == this.Controller || null == this.Wizard)
                            {
                                return;
                            }

                            if (null == writeResponse || null == writeResponse.ResultCollection)
                            {
                                _Log.Error("ConfigureEventsConfigureSetPoint::WriteResponse or writeResponse.ResultCollection is Null", LogType.Application);
                                return;
                            }

                            // A write error queues the bad-status abort page and skips the PV
                            // routing below.
                            if (StatusCode.IsError(writeResponse.Status))
                            {
                                _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value", LogType.Application);
                                this.Wizard.AddMethodPage("BadStatusAbortPage");
                                callback.Invoke();
                                return;
                            }

                            // valueVariable is reused here for the PV. If the PV text does not
                            // parse, no page is queued and the callback is not invoked.
                            bool response = Int32.TryParse(dataItemVariable.UserValue.ToString(), out valueVariable);
                            if (response)
                            {
                                if (valueVariable == 251)
                                {
                                    this.Wizard.AddMethodPage("ConfigureEventsNavigateToCongigureEventsPage");
                                    callback.Invoke();
                                }
                                else
                                {
                                    this.Wizard.AddMethodPage("ConfigureEventsConfigureSetPointPage");
                                    callback.Invoke();
                                }
                            }
                        });
            }
            else
            {
                // This is the same PV routing as after a write, used when nothing is dirty: 251
                // goes to the navigate page and any other integer goes to the set-point page.
                bool response = Int32.TryParse(dataItemVariable.UserValue.ToString(), out valueVariable);
                if (response)
                {
                    if (valueVariable == 251)
                    {
                        this.Wizard.AddMethodPage("ConfigureEventsNavigateToCongigureEventsPage");
                        callback.Invoke();
                    }
                    else
                    {
                        this.Wizard.AddMethodPage("ConfigureEventsConfigureSetPointPage");
                        callback.Invoke();
                    }
                }
            }
        }
    }
}
