/*
 * Sets the unit label on process-value text controls once a subscription succeeds. AfterSubscribe
 * rejects a missing controller, device, response or error status. Otherwise it sets
 * _IsPVUnitUpdated and hands the MAO_SRC_VAR name and its two controls to HandlePVUnit.
 * SetUnitText writes a non-empty unit text to each named PVText control, or clears the unit data
 * item when the text is empty.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using System;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;

namespace SOLRELIO.DTM5700FFBL
{
    partial class SpecialUnitMediator : WidgetMediatorBase, IWidgetMediator, System.IDisposable
    {

        /// <summary>
        /// Set to true by AfterSubscribe and again whenever SetUnitText applies a label; nothing
        /// here sets it back to false.
        /// </summary>
        private bool _IsPVUnitUpdated;


        public SpecialUnitMediator(string name, IWidgetController dataConfiguration, ILogger logger)
            : base(name, dataConfiguration, logger)
        {
            _Log = logger;
        }


        /// <summary>
        ///     Updates the controls for this mediator after subscribing.
        /// </summary>
        /// <param name="sender">
        ///     The sender of the subscription notifications.
        /// </param>
        /// <param name="eventArgs">
        ///     The SubscriptionEvent.
        /// </param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            if (_WidgetController == null || _WidgetController.Device == null)
            {
                _Log.Error("AlertSimulationMediator :: AfterSubscribe : _WidgetController is Null", LogType.Application);
                return;
            }

            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error("AlertSimulationMediator :: AfterSubscribe : eventArgs or eventArgs.Response is Null", LogType.Application);
                return;
            }

            // An error status returns before the flag is set or any label is touched.
            if (StatusCode.IsError(eventArgs.Response.Status))
            {
                _Log.Error(String.Format("AlertSimulationMediator :: AfterSubscribe : Read is Failed, Read statuscode value {0} ", eventArgs.Response.Status.Code), LogType.Application);
                return;
            };

            //the Mediator should set the PV and SV Unit Label.
            _IsPVUnitUpdated = true;
            // Both the variable's own control and its alert control receive the same unit.
            string[] controls = { "MAO_SRC_VAR", "MAO_SRC_VAR_Alert" };
            HandlePVUnit("MAO_SRC_VAR", controls);
        }


        /// <summary>
        /// Requires a controller with a device; otherwise it logs and changes nothing.
        /// </summary>
        private void SetUnitText(string[] controls, string pvUnitText)
        {

            if (_WidgetController == null || _WidgetController.Device == null)
            {
                _Log.Error("SpecialUnitMediator :: SetUnitText : Verification value  is NULL", LogType.Application);
                return;
            }
            // Names with no control, or whose control is not a PVText, are skipped without
            // logging.
            foreach (string controlText in controls)
            {
                var uiControl = _WidgetController.GetControl(controlText);
                if (uiControl != null && uiControl is PVText)
                {
                    PVText pvText = uiControl as PVText;
                    if (pvText != null)
                    {
                        // A null or empty unit text logs, clears the unit data item and leaves
                        // _IsPVUnitUpdated unchanged.
                        if (!String.IsNullOrEmpty(pvUnitText))
                        {
                            pvText.SetUnitLabel(pvUnitText);
                            _IsPVUnitUpdated = true;
                        }
                        else
                        {
                            _Log.Error(String.Format("SpecialUnitMediator :: SetUnitText : {0} value is Empty", controlText), LogType.Application);
                            pvText.SetUnitDataItem("");
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Explicit interface member that returns the inherited Name.
        /// </summary>
        string SOLRELIO.UI.IWidgetMediator.Name
        {
            get
            {
                return Name;
            }
        }


        /// <summary>
        /// Explicit interface member that forwards to the accessible Dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose();
        }
    }
}
