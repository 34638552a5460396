/*
 * Enables or disables the FD_SIMULATE item from two flags in a subscription response,
 * FF_SIMULATION and LDO_FF_SIMULATE: it is enabled when either flag equals 1 and disabled
 * otherwise. Each guard logs an error to file and UI and returns without touching the item, so the
 * item keeps its previous Enabled state. The guards cover a missing controller or device, a
 * missing response, an error status, a null value, and a value that doesn't parse as a byte.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Windows;

namespace SOLRELIO.DTM5700FFBL
{
    [CLSCompliant(false)]
    public class AlertSimulationMediator : WidgetMediatorBase
    {
        public AlertSimulationMediator(String name, IWidgetController dataConfiguration, ILogger logger)
            : base(name, dataConfiguration, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Unlike AutoScrollEnableDisable, this override does not call base.AfterSubscribe and
        /// works from the event's response rather than from controller item values.
        /// </summary>
        public override void AfterSubscribe(Object sender, SubscriptionEvent eventArgs)
        {
            if (_WidgetController == null || _WidgetController.Device == null)
            {
                _Log.Error("AlertSimulationMediator :: AfterSubscribe : _WidgetController is Null", LogType.FileAndUI);
                return;
            }

            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error("AlertSimulationMediator :: AfterSubscribe : eventArgs or eventArgs.Response is Null", LogType.FileAndUI);
                return;
            }

            if (StatusCode.IsError(eventArgs.Response.Status))
            {
                _Log.Error(string.Format("AlertSimulationMediator :: AfterSubscribe : Read is Failed, Read statuscode value {0} ", eventArgs.Response.Status.Code), LogType.FileAndUI);
                return;
            }

            if (eventArgs.Response.ResultCollection["FF_SIMULATION"].Value == null || eventArgs.Response.ResultCollection["LDO_FF_SIMULATE"].Value == null)
            {
                _Log.Error("AlertSimulationMediator :: AfterSubscribe : FF_SIMULATION or LDO_FF_SIMULATE value is Null", LogType.FileAndUI);
                return;
            }
            byte ffSimulationValue;
            // byte.TryParse rejects negatives, values above 255 and text such as "1.0", so each of
            // these cases logs and returns.
            if (!byte.TryParse(eventArgs.Response.ResultCollection["FF_SIMULATION"].Value.ToString(), out ffSimulationValue))
            {
                _Log.Error(string.Format("AlertSimulationMediator :: AfterSubscribe : Failed to convert FF_SIMULATION value {0} ", eventArgs.Response.ResultCollection["FF_SIMULATION"].Value.ToString()), LogType.FileAndUI);
                return;
            }

            byte ldoffSimulationValue;
            if (!byte.TryParse(eventArgs.Response.ResultCollection["LDO_FF_SIMULATE"].Value.ToString(), out ldoffSimulationValue))
            {
                _Log.Error(string.Format("AlertSimulationMediator :: AfterSubscribe : Failed to convert LDO_FF_SIMULATE value {0} ", eventArgs.Response.ResultCollection["LDO_FF_SIMULATE"].Value.ToString()), LogType.FileAndUI);
                return;
            }
            // A missing FD_SIMULATE item is skipped without any log entry.
            var dataItem = _WidgetController.GetItem("FD_SIMULATE");
            if (dataItem != null)
            {
                // Example: FF_SIMULATION 0 and LDO_FF_SIMULATE 1 enables the item, both 0 disables
                // it, and a flag of 2 counts as off.
                dataItem.Enabled = (ffSimulationValue == 1 || ldoffSimulationValue == 1) ? true : false;
            }
        }
    }
}
