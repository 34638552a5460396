namespace SOLRELIO.DTM5700FFBL
{
    using System;
    using System.Threading;
    using System.Windows.Threading;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// ConfigureEventsRenavigateToEvents Class
    /// </summary>
    public class ConfigureEventsRenavigateToEvents : MethodPage
    {
        /// <summary>
        /// Holds DeviceMode Value
        /// </summary>
        private int deviceModeValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureEventsRenavigateToEvents"/> class.
        /// ConfigureEventsRenavigateToEvents constructor
        /// </summary>
        /// <param name="logger">Logger object</param>
        public ConfigureEventsRenavigateToEvents(ILogger logger)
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
                _Log.Error("ConfigureEventsRenavigateToEvents:Enter::Controller is Null", LogType.Application);
                return;
            }

            // The delay starts on the thread pool (no dispatcher hop: nothing pumps one under Mono).
            {
                // SetDelay sleeps on a thread-pool thread, so the three-second wait does not
                // block the caller.
                System.Threading.ThreadPool.QueueUserWorkItem(SetDelay);
                this.Wizard.IsWidgetEnabled = true;
            }
        }

        /// <summary>
        /// Method called when Further Page navigation happens
        /// </summary>
        /// <param name="callback">Callback method</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (null == this.Controller || null == this.Wizard)
            {
                _Log.Error("ConfigureEventsRenavigateToEvents:OnNext::Controller is Null", LogType.Application);
                return;
            }

            // If DeviceMode is not set, Next does nothing.
            object deviceMode = this.Controller.GetObject("DeviceMode");

            if (null == deviceMode)
            {
                return;
            }

            // The parse result is kept so that "No" only advances when DeviceMode is an integer.
            bool result = Int32.TryParse(deviceMode.ToString(), out this.deviceModeValue);
            DataItemCollection bindableItemCollection = this.Controller.BindableItemCollection;
            if (null == bindableItemCollection)
            {
                _Log.Error("ConfigureEventsRenavigateToEvents:OnNext:Failed to navigate, BindableItemCollection is null", LogType.Application);
                return;
            }

            // "Yes" restarts event selection with a fresh page list; "Yes" is checked before "No".
            if (bindableItemCollection.Contains("btn_Yes") && null != bindableItemCollection["btn_Yes"].UserValue && bindableItemCollection["btn_Yes"].UserValue.ToString() == "True")
            {
                this.Wizard.RemoveAllPages();

                if (null == this.Wizard)
                {
                    _Log.Error("ConfigureEventsRenavigateToEvents :: OnNext : Wizard is null.", LogType.Application);
                    return;
                }

                this.Wizard.AddMethodPage("ConfigureEventsSelectEhancedEventToConfigurePage");
                callback.Invoke();
            }
            else if (bindableItemCollection.Contains("btn_No") && null != bindableItemCollection["btn_No"].UserValue && bindableItemCollection["btn_No"].UserValue.ToString() == "True")
            {
                if (result == true)
                {
                    // A device mode of 8 routes to the page that returns the device to auto
                    // service mode; any other integer ends the method.
                    if (this.deviceModeValue == (int)DeviceMode.Service)
                    {
                        this.Wizard.AddMethodPage("ConfigureEventsDeviceAutoServicePage");
                        callback.Invoke();
                    }
                    else
                    {
                        this.Wizard.AddMethodPage("MethodCompletePage");
                        callback.Invoke();
                    }
                }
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

        /// <summary>
        ///  Waits briefly, then shows the options
        /// </summary>
        /// <param name="state">State Parameter</param>
        public void SetDelay(object state)
        {
            // The options stay hidden for three seconds (3 * 1000 ms) after entry. The visibility
            // and button changes below run on the pool thread, not the dispatcher.
            Thread.Sleep(3 * 1000);
            if (this.Controller == null || this.Controller.Device == null || this.Wizard == null)
            {
                _Log.Error("CMAutoServiceMode :: OnTimerElapsed : Controller or Controller.Device is Null.", LogType.Application);
                return;
            }

            this.HideOrShowControl("Pagelayout_2", false);
            this.HideOrShowControl("Stack_Option", true);
            this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }
    }
}
