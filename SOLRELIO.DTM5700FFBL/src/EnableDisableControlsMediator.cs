/*
 * Enables or disables the data items of a subscribed widget from a mode value in the subscription
 * result. Matched items are enabled when the mode equals DTM5700FFConstants.ModeOOS and disabled
 * otherwise. The widget controller's name decides which mode item is read and which items are
 * exempt. CharacterizationWidget and MeasurementWidget use measurementTB_mode_blk_target,
 * ClockWidget uses Device_tb_mode_blk_target, and any other name changes nothing. Null inputs, an
 * error status, an empty name or an unparsable mode end the handler early with a file-only log. A
 * mode item absent from the results leaves every item as it was.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using System;
    using System.Linq;

    public class EnableDisableControlsMediator : WidgetMediatorBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="EnableDisableControlsMediator" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="logger">The logger.</param>
        public EnableDisableControlsMediator(string name, IWidgetController dataConfiguration, ILogger logger)
            : base(name, dataConfiguration, logger)
        {
            _Log = logger;
        }

        #endregion

        /// <summary>
        /// Handles each subscription result. The same result collection supplies both the mode
        /// value and the list of items whose Enabled flag is set.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            if (_WidgetController == null || _WidgetController.Device == null)
            {
                _Log.Error("EnableDisableControlsMediator :: AfterSubscribe : _WidgetController or _WidgetController.Device is Null", LogType.FileOnly);
                return;
            }

            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error("EnableDisableControlsMediator :: AfterSubscribe : eventArgs or eventArgs.Response or eventArgs.Response.ResultCollection is Null.", LogType.FileOnly);
                return;
            }

            // On an error status no item is touched, so controls keep the enabled state they
            // already had.
            if (StatusCode.IsError(eventArgs.Response.Status))
            {
                _Log.Error("EnableDisableControlsMediator :: AfterSubscribe : Read is Failed.", LogType.FileOnly);
                return;
            }

            // Each case assigns mode itself. The first two reset it to 0, and ClockWidget gets it
            // only from TryParse's out parameter.
            byte mode;
            string name = _WidgetController.Name;

            if (string.IsNullOrEmpty(name))
            {
                _Log.Error("EnableDisableControlsMediator :: AfterSubscribe : WidgetController name is Null.", LogType.FileOnly);
                return;
            }

            // The switch compares the name exactly and case-sensitively, so
            // "characterizationwidget" falls to default and nothing happens.
            switch (name)
            {
                case "CharacterizationWidget":
                    mode = 0;

                    // The mode result must exist and be non-null. Otherwise the case breaks
                    // without changing any item.
                    if (eventArgs.Response.ResultCollection.Contains("measurementTB_mode_blk_target") && eventArgs.Response.ResultCollection["measurementTB_mode_blk_target"].Value != null)
                    {
                        // The mode is parsed from its text as a byte, so it must lie in 0..255.
                        // For example, "4" parses, while "300" or "-1" fails, is logged, and
                        // aborts the whole handler.
                        if (!byte.TryParse(eventArgs.Response.ResultCollection["measurementTB_mode_blk_target"].Value.ToString(), out mode))
                        {
                            _Log.Error(string.Format("EnableDisableControlsMediator :: AfterSubscribe : CharacterizationWidget : Failed the TryParse the object {0}", eventArgs.Response.ResultCollection["measurementTB_mode_blk_target"].Value.ToString()), LogType.FileOnly);
                            return;
                        }

                        //Enabled the Contral 
                        foreach (ItemValueResult ivr in eventArgs.Response.ResultCollection)
                        {
                            if (ivr != null && _WidgetController != null)
                            {
                                DataItem dataItem = _WidgetController.GetItem(ivr.Name);

                                if (dataItem != null)
                                {
                                    // SENSOR_CODE_MEASURE is exempt, so its enabled state does not
                                    // follow the mode. CharacterizationTypeMediator reads this
                                    // item to choose its layouts.
                                    if (dataItem.Name != "SENSOR_CODE_MEASURE")
                                    {
                                        // If the parsed mode equals ModeOOS, every other matched
                                        // item is enabled, and any other mode value disables them.
                                        dataItem.Enabled = mode == DTM5700FFConstants.ModeOOS ? true : false;
                                    }
                                }
                            }
                        }
                    }
                    break;
                case "MeasurementWidget":
                    mode = 0;

                    if (eventArgs.Response.ResultCollection.Contains("measurementTB_mode_blk_target") && eventArgs.Response.ResultCollection["measurementTB_mode_blk_target"].Value != null)
                    {
                        if (!byte.TryParse(eventArgs.Response.ResultCollection["measurementTB_mode_blk_target"].Value.ToString(), out mode))
                        {
                            _Log.Error(string.Format("EnableDisableControlsMediator :: AfterSubscribe : MeasurementWidget : Failed the TryParse the object {0}", eventArgs.Response.ResultCollection["measurementTB_mode_blk_target"].Value.ToString()), LogType.FileOnly);
                            return;
                        }

                        //Enabled the Control 
                        foreach (ItemValueResult ivr in eventArgs.Response.ResultCollection)
                        {
                            if (ivr != null && _WidgetController != null)
                            {
                                DataItem dataItem = _WidgetController.GetItem(ivr.Name);

                                if (dataItem != null)
                                {
                                    // The three SLUG items are exempt and keep their own enabled
                                    // state whatever the mode is.
                                    if (dataItem.Name != "SLUG_TIME" && dataItem.Name != "SLUG_LO_LIMIT" && dataItem.Name != "SLUG_HI_LIMIT")
                                    {
                                        dataItem.Enabled = mode == DTM5700FFConstants.ModeOOS ? true : false;
                                    }
                                }
                            }
                        }
                        // Only this case calls RefreshControls after changing Enabled flags. The
                        // Characterization and Clock cases set the flags without it.
                        _WidgetController.RefreshControls();
                    }
                    break;
                case "ClockWidget":
                    // ClockWidget reads a different mode item and exempts no item, so every
                    // matched result follows the mode.
                    if (eventArgs.Response.ResultCollection.Contains("Device_tb_mode_blk_target") && eventArgs.Response.ResultCollection["Device_tb_mode_blk_target"].Value != null)
                    {
                        if (!byte.TryParse(eventArgs.Response.ResultCollection["Device_tb_mode_blk_target"].Value.ToString(), out mode))
                        {
                            _Log.Error(string.Format("EnableDisableControlsMediator :: AfterSubscribe : ClockWidget : Failed the TryParse the object {0}", eventArgs.Response.ResultCollection["Device_tb_mode_blk_target"].Value.ToString()), LogType.FileOnly);
                            return;
                        }
                        foreach (ItemValueResult ivr in eventArgs.Response.ResultCollection)
                        {
                            if (ivr != null && _WidgetController != null)
                            {
                                DataItem dataItem = _WidgetController.GetItem(ivr.Name);

                                if (dataItem != null)
                                {
                                    dataItem.Enabled = mode == DTM5700FFConstants.ModeOOS ? true : false;
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
