/*
 * Switches a widget between two layouts according to the device's SENSOR_CODE_MEASURE value. A
 * value of 0 shows CurveTubeLayout and hides TseriesLayout, and any other integer does the
 * reverse. The check runs after subscription, and again after each item read when the device's
 * communication status is 0. A missing controller, item or control stops it with a file-only error
 * log, while an unparsable value or a control that is not a StackLayout leaves visibility
 * unchanged without a log.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Controls;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using SOLRELIO.Client;

    internal class CharacterizationTypeMediator : WidgetMediatorBase
    {
        public CharacterizationTypeMediator(string name, IWidgetController dataConfiguration, ILogger logger)
            : base(name, dataConfiguration, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Afters the subscribe.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="SubscriptionEvent"/> instance containing the event data.</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // Runs only after the base subscription handling has finished, so the layout choice
            // follows whatever that handling did.
            ValidateStaightTubeOrCurvedTube();
        }

        /// <summary>
        /// Afters the read items.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The <see cref="ResultValueItemsEventArgs"/> instance containing the event data.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            int status = _WidgetController.Device.DeviceCommunicationStatus;
            // Status 0 gates the re-check. Any other communication status skips it and leaves both
            // layouts as they were.
            if (status == 0)
            {
                ValidateStaightTubeOrCurvedTube();
            }
        }

        private void ValidateStaightTubeOrCurvedTube()
        {
            if (_WidgetController == null)
            {
                _Log.Error("CharacterizationTypeMediator :: Initialize : verification value is NULL", LogType.FileOnly);
                return;
            }

            // A missing item or an item with no device value returns here, so neither layout
            // changes.
            DataItem sensorCode = _WidgetController.GetItem("SENSOR_CODE_MEASURE");
            if (sensorCode == null || sensorCode.DeviceValue == null)
            {
                _Log.Error("CharacterizationTypeMediator :: Item : Item Not Found", LogType.FileOnly);
                return;
            }

            if (sensorCode != null && sensorCode.DeviceValue != null)
            {
                int enteredValue = 0;
                // The value is parsed from its text, so an int 0 and the string "0" both select
                // the curved-tube branch. A text such as "A" fails the parse, and no layout
                // changes and nothing is logged.
                bool isValuesEqual = int.TryParse(sensorCode.DeviceValue.ToString(), out enteredValue);

                if (isValuesEqual)
                {
                    if (enteredValue == 0)
                    {
                        HideOrShowControl("TseriesLayout", false);

                        HideOrShowControl("CurveTubeLayout", true);
                    }
                    else
                    {
                        HideOrShowControl("CurveTubeLayout", false);
                        HideOrShowControl("TseriesLayout", true);
                    }
                }
            }
        }

        private void HideOrShowControl(string name, bool status)
        {
            if (_WidgetController == null)
            {
                _Log.Error("CharacterizationTypeMediator :: Initialize : verification value is NULL", LogType.FileOnly);
                return;
            }

            IControl control = _WidgetController.GetControl(name);

            if (control == null)
            {
                _Log.Error("CharacterizationTypeMediator :: Initialize : Control is NULL", LogType.FileOnly);
                return;
            }

            // Only StackLayout controls are toggled. A control of any other type is found but left
            // untouched, with no log entry.
            StackLayout stackLayout = control as StackLayout;

            if (stackLayout != null)
            {
                stackLayout.Visible = status;
            }
        }
    }
}
