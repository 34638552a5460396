/*
 * Sets which gauge stacks are visible from the concentration measurement mode held in the CM_MODE
 * item. After the base class handles a subscription, AfterSubscribe calls
 * DerivedVariablesConditions. That method reads the controller's current CM_MODE device value
 * rather than the event contents, maps it to a visibility for four stacks, and applies each
 * through HideShowControl. Every recognised mode sets all four stacks, so the outcome depends only
 * on the latest mode and not on earlier calls.
 */
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    class ConcentrationMeasurementGauges : WidgetMediatorBase
    {
        public ConcentrationMeasurementGauges(string name, IWidgetController dataConfiguration, ILogger logger)
            : base(name, dataConfiguration, logger)
        {
            _Log = logger;
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // The base handler runs before the visibility is derived, so anything it updates on
            // the controller is seen by the CM_MODE lookup.
            base.AfterSubscribe(sender, eventArgs);
            DerivedVariablesConditions();
        }

        private void DerivedVariablesConditions()
        {
           int value = 0;
            if (_WidgetController == null)
            {
                _Log.Error("ConcentrationMeasurementGauges :: Initialize : verification value is NULL");
                return;
            }

            // The mode comes from the controller's items, so this runs on every subscription
            // callback, even when CM_MODE was not part of the response.
            var itemName = _WidgetController.GetItem("CM_MODE");
            if (itemName == null || itemName.DeviceValue == null)
            {
                _Log.Error("ConcentrationMeasurementGauges :: Item : Item Not Found");
                return;
            }
            // If the device value's string form is not an integer, the parse fails and the method
            // returns without logging or changing any stack.
            var result = (int.TryParse(itemName.DeviceValue.ToString(), out value));
            if (result)
            {
                // A value that matches none of the eight modes leaves the current visibility
                // unchanged.
                switch (value)
                {
                    case (int)FF.ConcentrationMeasurementMode.Auto:
                        HideShowControl("ConcentrationStack", true);
                        HideShowControl("DensityFixedStack", true);
                        HideShowControl("NetMassFlowRateStack", false);
                        HideShowControl("NetVolFlowRateStack", false);
                        break;
                    // This is the only mode that hides ConcentrationStack; it shows
                    // DensityFixedStack alone.
                    case (int)FF.ConcentrationMeasurementMode.DensityBasda:
                        HideShowControl("DensityFixedStack", true);
                        HideShowControl("NetMassFlowRateStack", false);
                        HideShowControl("ConcentrationStack", false);
                        HideShowControl("NetVolFlowRateStack", false);
                        break;
                    // Mass-based modes show NetMassFlowRateStack and volume-based modes show
                    // NetVolFlowRateStack. The two flow-rate stacks are never shown together, and
                    // the DensityFixed variants also show DensityFixedStack.
                    case (int)FF.ConcentrationMeasurementMode.MassBasedG:
                        HideShowControl("ConcentrationStack", true);
                        HideShowControl("NetMassFlowRateStack", true);
                        HideShowControl("NetVolFlowRateStack", false);
                        HideShowControl("DensityFixedStack", false);
                        break;
                    case (int)FF.ConcentrationMeasurementMode.MassBasedGDensityFixed:
                        HideShowControl("ConcentrationStack", true);
                        HideShowControl("NetMassFlowRateStack", true);
                        HideShowControl("DensityFixedStack", true);
                        HideShowControl("NetVolFlowRateStack", false);
                        break;
                    case (int)FF.ConcentrationMeasurementMode.VolumeBasedL:
                        HideShowControl("ConcentrationStack", true);
                        HideShowControl("NetVolFlowRateStack", true);
                        HideShowControl("NetMassFlowRateStack", false);
                        HideShowControl("DensityFixedStack", false);
                        break;
                    case (int)FF.ConcentrationMeasurementMode.VolumeBasedDensityFixed:
                        HideShowControl("ConcentrationStack", true);
                        HideShowControl("DensityFixedStack", true);
                        HideShowControl("NetVolFlowRateStack", true);
                        HideShowControl("NetMassFlowRateStack", false);
                        break;
                    case (int)FF.ConcentrationMeasurementMode.UserDefined:
                        HideShowControl("ConcentrationStack", true);
                        HideShowControl("NetMassFlowRateStack", false);
                        HideShowControl("NetVolFlowRateStack", false);
                        HideShowControl("DensityFixedStack", false);
                        break;
                    // Gives the same visibility as Auto: concentration and fixed density are
                    // shown, and both flow-rate stacks are hidden.
                    case (int)FF.ConcentrationMeasurementMode.BrixBasedWOD:
                        HideShowControl("ConcentrationStack", true);
                        HideShowControl("DensityFixedStack", true);
                        HideShowControl("NetMassFlowRateStack", false);
                        HideShowControl("NetVolFlowRateStack", false);
                        break;
                }
            }
        }

        /// <summary>
        /// Checks the controller and its Device on every call and logs when the named control is
        /// absent. Controls that are not StackLayout are skipped silently.
        /// </summary>
        private void HideShowControl(string name, bool visible)
        {
            if (_WidgetController == null || _WidgetController.Device == null)
            {
                _Log.Error("ConcentrationMeasurementGauges :: Initialize : verification value is NULL");
                return;
            }

            var control = _WidgetController.GetControl(name);
            if (control == null)
            {
                _Log.Error("ConcentrationMeasurementGauges :: Initialize : Control is NULL");
                return;
            }

            var stkLayOut = control as StackLayout;
            if (stkLayOut != null)
            {
                stkLayOut.Visible = visible;
            }
        }
    }
}
