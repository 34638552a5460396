/*
 * Builds alert groups from the widget's definition, shows them as subscription results arrive, and
 * passes link clicks and acknowledge-all requests to the device. The constructor creates the view
 * model and binds stkAlerts to it. Initialize then links the AlertWidgetController back to this
 * widget, initializes and subscribes it, and builds AlertGroup and Alert objects, registering a
 * bindable data item for each alert name. ShowAlert moves subscription events onto the UI thread,
 * where UpdateAlerts feeds the results to every group and decides whether the alert panel is
 * shown. DeactivateWidget and Dispose undo this state, each alert's content first and then the
 * widget itself.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for AlertsConditionWidget.xaml
    /// </summary>
    public partial class AlertsConditionWidget : WidgetControl
    {
        #region Members

        /// <summary>
        /// Typed reference to Controller, assigned in Initialize and cleared in Dispose;
        /// OnLinkWidget and SetEnableState check it for null before using it.
        /// </summary>
        private AlertWidgetController _AlertWidgetController;
        /// <summary>
        /// Holds only the most recently clicked link button, so Dispose can detach OnLinkWidget
        /// from it.
        /// </summary>
        private Button _LinkBtn;
        protected ILogger _Log;
        private AlertWidgetViewModel _ViewModel;

        /// <summary>
        /// Backing delegate for the explicit add and remove accessors of PropertyChanged.
        /// </summary>
        protected PropertyChangedEventHandler _PropertyChanged;

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._PropertyChanged += value;
            }
            remove
            {
                this._PropertyChanged -= value;
            }
        }

        /// <summary>
        /// Raises PropertyChanged with the given property name only when at least one handler is
        /// attached.
        /// </summary>
        protected void OnPropertyChanged(string info)
        {
            if (this._PropertyChanged != null)
            {
                this._PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion INotifyPropertyChanged

        #region Properties

        /// <summary>
        /// Gets the view model of the selected Alert Condition widget.
        /// </summary>
        public AlertWidgetViewModel ViewModel
        {
            get { return _ViewModel; }
        }

        /// <summary>
        /// Gets the Alert Widget Definition of the selected Alert Condition widget.
        /// </summary>
        public AlertWidgetDefinition AlertWidgetDefinition
        {
            // Yields null when Definition holds anything other than an AlertWidgetDefinition.
            get { return Definition as AlertWidgetDefinition; }
            set { Definition = value; }
        }

        #endregion

        public AlertsConditionWidget()
        {
            this.InitializeComponent();
            // Wheel input is caught in the preview phase so controls inside the widget never see
            // it.
            PreviewMouseWheel += OnPreviewMouseWheel;

            // The view model exists from construction, so ViewModel stays non-null until Dispose
            // sets it to null.
            _ViewModel = new AlertWidgetViewModel(Logger);
            stkAlerts.DataContext = ViewModel;
        }

        /// <summary>
        /// Prevents modifications to Value while performing Mouse wheel scroll.
        /// </summary>
        ///
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Handling the preview event keeps the control under the pointer from changing its
            // value. A new MouseWheel event with the same device, timestamp and delta is raised
            // from stkAlerts, so the panel and its ancestors can still scroll.
            e.Handled = true;
            var newEventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            newEventArgs.RoutedEvent = MouseWheelEvent;

            stkAlerts.RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Empty body: a culture change leaves the widget's text as it is.
        /// </summary>
        public void OnCultureChanged(string culture)
        {
        }

        /// <summary>
        /// Event handler to be called when the Linktip widget is clicked.
        /// </summary>
        ///
        /// <param name="sender">The button which was clicked.</param>
        /// <param name="e">The routed event handler arguments.</param>
        private void OnLinkWidget(object sender, RoutedEventArgs e)
        {
            // The field is overwritten even when the sender is not a Button, so it may become null
            // here.
            _LinkBtn = sender as Button;

            if (_LinkBtn != null)
            {
                // Without the typed controller and its device the click is only logged, and no
                // popup opens.
                if (_AlertWidgetController == null || _AlertWidgetController.Device == null)
                {
                    Logger.Error("AlertWidget :: OnLinkWidget : OnLinkWidget event failed. Alert Widget Controller is Null");
                    return;
                }

                // Each link button carries its AlertLink in Tag.
                AlertLink alertLinkObject = _LinkBtn.Tag as AlertLink;
                if (alertLinkObject == null)
                {
                    Logger.Error("AlertWidget :: OnLinkWidget : Failed to typecast link button tag as Alert link. Alert link is Null");
                    return;
                }

                // Deactivate current Alerts page.
                DeactivateWidget();

                // Opens the popup named by the link's WidgetLink through the device, after the
                // alerts page has been deactivated.
                Device.LaunchPopup(alertLinkObject.WidgetLink);
            }
        }

        /// <summary>
        /// Acknowledges all alerts with a single write whose callback is empty, so the outcome of
        /// the write is ignored. Afterwards the handler detaches itself from the clicked button, so
        /// further clicks on that button do nothing unless the handler is attached again.
        /// </summary>
        private void OnAckAllAlerts(object sender, RoutedEventArgs e)
        {
            // Using this dummy ItemValueCollection & Write dummy parameter to write to the Device.
            ItemValueCollection dummyItemValueCollection = new ItemValueCollection();
            ItemValue dummyItem = new ItemValue() { Name = "DiagnosticCode", Value = 2 };
            dummyItemValueCollection.Add(dummyItem);

            // It writes the DiagnosticCode item with dummy value 2.
            Controller.WriteAsync(new OperationContext(), dummyItemValueCollection,
                delegate(Client.WriteResponse writeResponse)
                {
                }
            );

            Button acknowledgebutton = sender as Button;
            if (acknowledgebutton != null)
            {
                acknowledgebutton.Click -= OnAckAllAlerts;
            }
        }

        /// <summary>
        /// Supplies the controller for this widget: an AlertWidgetController built on this widget's
        /// device and the device's logger.
        /// </summary>
        protected override IWidgetController CreateDeviceWidget()
        {
            return new AlertWidgetController(this.Device, this.Device.Logger);
        }

        public override void Initialize()
        {
            base.Initialize();

            if (Device != null && Device.ResourceProvider != null)
            {
                // Shows the "reading in progress" text until UpdateAlerts collapses it.
                txtInProgress.Text = Device.ResourceProvider.GetString("res_AlertsReadingInProgress");
            }

            if (Controller != null)
            {
                _AlertWidgetController = Controller as AlertWidgetController;
                // The controller receives its reference back to this widget before it is
                // initialized and subscribed.
                _AlertWidgetController.AlertsCondition = this;

                Controller.Initialize();
                Controller.Subscribe();
            }
            // Runs even when there is no controller; the groups are still built, but no data items
            // are registered.
            InitializeAlerts();
        }

        private void InitializeAlerts()
        {
            // If any piece is missing the error is logged and GroupCollection stays empty, so
            // UpdateAlerts later finds no visible group and collapses the panel.
            if (Device == null || Device.UIConfiguration == null || AlertWidgetDefinition == null || AlertWidgetDefinition.View == null)
            {
                Logger.Error("AlertConditionWidget::InitializeAlerts: Failed to initialize alerts. Device is Null");
                return;
            }

            var widgetView = AlertWidgetDefinition.View;
            if (widgetView == null || widgetView.Children == null)
            {
                Logger.Error("AlertWidget::InitializeAlerts: Failed to initialize alerts. Alert Widget View Definition is null");
                return;
            }

            // Only children that are AlertGroupDefinition become groups. Null entries and other
            // element types are skipped, and groups keep the definition's order.
            foreach (IConfigurationElement item in widgetView.Children)
            {
                if (item != null)
                {
                    AlertGroupDefinition alertGroupDefinition = item as AlertGroupDefinition;
                    if (alertGroupDefinition != null)
                    {
                        AlertGroup alertGroup = CreateAlertGroup(alertGroupDefinition);
                        _ViewModel.GroupCollection.Add(alertGroup);
                    }
                }
            }
        }

        private AlertGroup CreateAlertGroup(AlertGroupDefinition alertGroupDefinition)
        {
            AlertGroup alertGroup = new AlertGroup(alertGroupDefinition.Name, Logger);
            // The group name serves as a resource key. With no resource provider or an empty name,
            // DisplayText keeps the value AlertGroup gave it.
            if (Device != null && Device.ResourceProvider != null && !string.IsNullOrEmpty(alertGroup.GroupName))
            {
                alertGroup.DisplayText = Device.ResourceProvider.GetString(alertGroup.GroupName);
            }

            foreach (IConfigurationElement child in alertGroupDefinition.Children)
            {
                AlertDefinition alertDef = (AlertDefinition)child;
                // A null child is logged and skipped, and the remaining children are still
                // processed.
                if (alertDef == null)
                {
                    Logger.Error("AlertWidget::CreateAlertGroup: Failed to get Alert group item from Alert Group Definition. Alert group item is Null");
                    continue;
                }

                AlertDefinition alertDefinition = alertDef;

                Alert alert = CreateAlert(alertDefinition);
                // An alert whose Initialize returns false is left out of the group, but its data
                // item is still requested below.
                var initResult = alert.Initialize();
                if (initResult)
                {
                    alertGroup.Alerts.Add(alert);
                }

                if (Controller != null)
                {
                    // Makes sure the controller holds a bindable data item for every alert name,
                    // whether or not that alert initialized.
                    Controller.GetOrCreateBindableDataItem(alertDefinition.Name);
                }
            }
            return alertGroup;
        }

        /// <summary>
        /// Returns null when the definition or Device is null.
        /// </summary>
        private Alert CreateAlert(AlertDefinition alertDef)
        {
            Alert alert = null;
            if (alertDef != null && Device != null)
            {
                alert = new Alert(alertDef, this.Device, Device.Logger);
            }
            return alert;
        }

        /// <summary>
        /// Deactivates the content of every alert before the widget's own base deactivation. Null
        /// or empty groups and alerts without content are skipped.
        /// </summary>
        public override void DeactivateWidget()
        {
            if (_ViewModel != null && _ViewModel.GroupCollection != null)
            {
                foreach (AlertGroup alertgroup in _ViewModel.GroupCollection)
                {
                    if (alertgroup != null && alertgroup.Alerts != null && alertgroup.Alerts.Count > 0)
                    {
                        foreach (Alert alert in alertgroup.Alerts)
                        {
                            if (alert != null && alert.AlertContent != null)
                            {
                                alert.AlertContent.DeactivateWidget();
                            }
                        }
                    }
                }
            }
            base.DeactivateWidget();
        }

        /// <summary>
        /// Method used to initiate the update of the Alerts.
        /// </summary>
        ///
        /// <param name="eventArgs">SubscriptionEvent Arguments.</param>
        internal void ShowAlert(SubscriptionEvent eventArgs)
        {
            // Off the UI thread, Invoke runs UpdateAlerts synchronously, so ShowAlert returns only
            // after the update has finished.
            if (this.Dispatcher.CheckAccess())
            {
                UpdateAlerts(eventArgs);
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() => UpdateAlerts(eventArgs)));
            }
        }

        /// <summary>
        /// Method used to update the Alert values and to visualize the Alert.
        /// </summary>
        private void UpdateAlerts(SubscriptionEvent eventArgs)
        {
            // An event without results switches the text to "read failed" but leaves panel
            // visibility unchanged, so any alerts already shown stay on screen.
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                if (Device != null && Device.ResourceProvider != null)
                {
                    txtInProgress.Text = Device.ResourceProvider.GetString("res_AlertsReadFailed");
                }
                return;
            }
            ItemValueResultCollection ResultValueCollection = eventArgs.Response.ResultCollection;

            // Initilalize selectedAlertGroup to null
            AlertGroup selectedAlertGroup = null;

            if (_ViewModel != null && _ViewModel.GroupCollection != null && ResultValueCollection != null)
            {
                foreach (AlertGroup group in _ViewModel.GroupCollection)
                {
                    if (group == null)
                    {
                        Logger.Error("AlertConditionWidget::UpdateAlerts: Failed to get Alert group from Alert Group Collection. Alert group is Null");
                        continue;
                    }
                    // Each group receives the full result collection and picks out the values for
                    // its own alerts.
                    group.UpdateAlerts(ResultValueCollection);
                }
                // The first group whose Visible is Visibility.Visible decides the outcome. For
                // example, with three groups where only the second is Visible, the panel is shown.
                selectedAlertGroup = _ViewModel.GroupCollection.ToList().Where(AG => AG.Visible == Visibility.Visible).FirstOrDefault();
            }

            // The progress text is collapsed in both branches. The panel appears only when a
            // visible group exists and Device is set; otherwise the widget shows nothing.
            if (selectedAlertGroup != null && Device != null)
            {
                stkAlerts.Visibility = Visibility.Visible;
                txtInProgress.Visibility = Visibility.Collapsed;
            }
            else
            {
                stkAlerts.Visibility = Visibility.Collapsed;
                txtInProgress.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Clears the hot items. I.e. restores the Value to the current device
        /// Value, and clears the hot state.
        /// </summary>
        public void ClearHotItems()
        {
            // Does nothing unless the controller reports unsaved edits.
            if (Controller != null && Controller.IsDirty)
            {
                foreach (DataItem dataItem in Controller.BindableItemCollection)
                {
                    if (dataItem == null)
                    {
                        Logger.Error("AlertConditionWidget :: ClearHotItems: Failed to get DataItem from Bindable Item Collection. DataItem is Null.");
                        continue;
                    }

                    if (dataItem.IsHot)
                    {
                        // Value is restored only when both values are non-null. The hot flag and
                        // the validation error are cleared either way.
                        if (dataItem.DeviceValue != null && dataItem.Value != null)
                        {
                            dataItem.Value = dataItem.DeviceValue;
                        }

                        dataItem.IsHot = false;
                        dataItem.ValidationError = null;
                    }
                }
            }
        }

        /// <summary>
        /// Method used to deactivate the widget if it goes to Offline state.
        /// </summary>
        public void SetEnableState(bool state)
        {
            // Off the UI thread the call is queued with BeginInvoke and returns at once, unlike
            // the synchronous Invoke in ShowAlert. It then runs again on the UI thread.
            if (this.Dispatcher.CheckAccess())
            {
                if (_AlertWidgetController != null && _AlertWidgetController.Widget != null)
                {

                    // The enabled state is applied to the controller's Widget rather than to this
                    // control.
                    _AlertWidgetController.Widget.Enabled = state;
                }
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() => SetEnableState(state)));
            }
        }

        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                // The cleanup is guarded by ViewModel, which is nulled below, so a second Dispose
                // skips it; base.Dispose still runs on every call.
                if (ViewModel != null)
                {
                    PreviewMouseWheel -= OnPreviewMouseWheel;

                    if (_LinkBtn != null)
                    {
                        _LinkBtn.Click -= OnLinkWidget;
                    }

                    _ViewModel.Dispose();
                    _ViewModel = null;

                    _AlertWidgetController = null;
                }
            }
            base.Dispose(isDisposable);
        }
    }
}
