using SOLRELIO.Client;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// The controller of the alert widget: it polls the alert items like any widget and hands
    /// each reading to the widget, which shows the alerts that read true. The widget is held
    /// untyped so that the controller loads where WPF does not.
    /// </summary>
    public class AlertWidgetController : WidgetController
    {
        private object _AlertsCondition;

        public AlertWidgetController(IClientDevice device, ILogger logger)
            : base(device, logger)
        {
        }

        public AlertsConditionWidget AlertsCondition
        {
            get { return (AlertsConditionWidget)_AlertsCondition; }
            set { _AlertsCondition = value; }
        }

        protected override void OnSubscriptionEvent(object sender, SubscriptionEvent eventData)
        {
            base.OnSubscriptionEvent(sender, eventData);
            if (_AlertsCondition != null)
            {
                ShowAlert(eventData);
            }
        }

        private void ShowAlert(SubscriptionEvent eventData)
        {
            AlertsCondition.ShowAlert(eventData);
        }
    }
}
