/*
 * Ends the configure-events method after a bad status, choosing the path by the device mode held
 * in the controller. In Service mode the wizard's registered abort methods run; otherwise the
 * return-to-auto abort step is dropped and the method-cancelled page is queued.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using System;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// ConfigureEventsBadStatusAbort Class
    /// </summary>
    public class ConfigureEventsBadStatusAbort : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureEventsBadStatusAbort"/> class.
        /// ConfigureEventsBadStatusAbort Constructor
        /// </summary>
        /// <param name="logger">Logger object</param>
        public ConfigureEventsBadStatusAbort(ILogger logger)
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
                _Log.Error("ConfigureEventsBadStatusAbort::Controller is Null", LogType.Application);
                return;
            }

            int deviceModeValue;
            // DeviceMode is read as an object and parsed from its text. If it is absent or not an
            // integer, OnNext returns without invoking the callback, so no page follows.
            object deviceMode = this.Controller.GetObject("DeviceMode");
            if (null == deviceMode)
            {
                return;
            }

            bool result = Int32.TryParse(deviceMode.ToString(), out deviceModeValue);

            if (result)
            {
                if (deviceModeValue == (int)DeviceMode.Service)
                {
                    // Navigation is left to the abort methods here. Their completion callback does
                    // nothing, and the page callback is never invoked on this path.
                    this.Wizard.ProcessAbortMethods((bool methodCallback) =>
                    {
                        return;
                    });
                }
                else
                {
                    // The return-to-auto step is removed before MethodCancelledPage is queued, so
                    // it is no longer among the abort methods outside Service mode.
                    this.Wizard.RemoveAbortMethod("ConfigureEventsReturnToAutoModePage");
                    this.Wizard.AddMethodPage("MethodCancelledPage");
                    callback.Invoke();
                }
            }
        }
    }
}
