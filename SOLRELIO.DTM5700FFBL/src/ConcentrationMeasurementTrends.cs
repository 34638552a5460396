/*
 * Applies the same CM_MODE-driven visibility rules as ConcentrationMeasurementGauges to the trend
 * view's stacks. AfterSubscribe lets the base class handle the subscription first.
 * DerivedVariablesConditions then reads CM_MODE from the controller's items, picks one of eight
 * mode layouts, and sets four named StackLayout controls through HideShowControl. Every recognised
 * mode writes all four stacks, so repeated calls with the same mode give the same result.
 */
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    class ConcentrationMeasurementTrends : WidgetMediatorBase
    {
        public ConcentrationMeasurementTrends(string name, IWidgetController dataConfiguration, ILogger logger)
            : base(name, dataConfiguration, logger)
        {
            _Log = logger;
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // Visibility is derived after the base handler on every subscription callback, whether
            // or not the response carried CM_MODE.
            base.AfterSubscribe(sender, eventArgs);
            DerivedVariablesConditions();
        }

        private void DerivedVariablesConditions()
        {
            int value = 0;
            // Without a controller nothing can be looked up, so the method logs and leaves all
            // stacks as they are.
            if (_WidgetController == null)
            {
                _Log.Error("ConcentrationMeasurementTrends :: Initialize : verification value is NULL");
                return;
            }

            var itemName = _WidgetController.GetItem("CM_MODE");
            if (itemName == null || itemName.DeviceValue == null)
            {
                _Log.Error("ConcentrationMeasurementTrends :: Item : Item Not Found");
                return;
            }
            // The device value is converted through its string form. Non-integer text, or a value
            // outside the int range, fails the parse, and then nothing is logged or changed.
            var result = (int.TryParse(itemName.DeviceValue.ToString(), out value));
            if (result)
            {
                // Example: when CM_MODE holds VolumeBasedL's value, ConcentrationStack and
                // NetVolFlowRateStack are shown and NetMassFlowRateStack and DensityFixedStack are
                // hidden. Unmatched values fall through with no change.
                switch (value)
                {
                    case (int)FF.ConcentrationMeasurementMode.Auto:
                        HideShowControl("ConcentrationStack", true);
                        HideShowControl("DensityFixedStack", true);
                        HideShowControl("NetMassFlowRateStack", false);
                        HideShowControl("NetVolFlowRateStack", false);
                        break;
                    // ConcentrationStack is hidden only in this mode; every other mode shows it.
                    case (int)FF.ConcentrationMeasurementMode.DensityBasda:
                        HideShowControl("DensityFixedStack", true);
                        HideShowControl("NetMassFlowRateStack", false);
                        HideShowControl("ConcentrationStack", false);
                        HideShowControl("NetVolFlowRateStack", false);
                        break;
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
                    // User-defined mode shows only the concentration stack, hiding the
                    // fixed-density stack and both flow-rate stacks.
                    case (int)FF.ConcentrationMeasurementMode.UserDefined:
                        HideShowControl("ConcentrationStack", true);
                        HideShowControl("NetMassFlowRateStack", false);
                        HideShowControl("NetVolFlowRateStack", false);
                        HideShowControl("DensityFixedStack", false);
                        break;
                    // Brix mode matches Auto: concentration and fixed density are shown, and both
                    // flow-rate stacks are hidden.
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
        /// Checks only the controller, not its Device, before looking up the control. A missing
        /// name is logged, and a control that is not StackLayout is skipped without a message.
        /// </summary>
        private void HideShowControl(string name, bool visible)
        {
            if (_WidgetController == null)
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
