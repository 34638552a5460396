/*
 * Holds one named group of alerts that a view binds to; each setter raises a change notification
 * so bound controls refresh. The group is built empty, and callers fill Alerts, then call
 * UpdateAlerts with the latest item values keyed by alert name. Each alert is shown or hidden from
 * its boolean value, and its widget content is activated or deactivated only when that visibility
 * changes. The group's own Visible is then derived from its alerts. Dispose releases the alert
 * collection.
 */
using System;
using System.Linq;
using System.Windows;
using SOLRELIO.Core;
using SOLRELIO.Device;
using SOLRELIO.Util;
using SOLRELIO.Data;
using System.Windows.Media;

namespace SOLRELIO.Controls
{   
    public class AlertGroup : SOLRELIOBase
    {
        private string _GroupName = string.Empty;
        private string _DisplayText = string.Empty;
        private string _ImageSource = string.Empty;
        /// <summary>
        /// Starts collapsed, so the group stays hidden until an UpdateAlerts call finds a visible
        /// alert.
        /// </summary>
        private Visibility _Visible = Visibility.Collapsed;
        private bool _AcknowledgedAll;
        private bool _EnableAcknowledgedAll;
        private AlertCollection _Alerts;

        public string GroupName
        {
            get
            {
                return _GroupName;
            }
            set
            {
                _GroupName = value;
                OnPropertyChanged("GroupName");
            }
        }

        public string DisplayText
        {
            get
            {
                return _DisplayText;
            }
            set
            {
                _DisplayText = value;
                OnPropertyChanged("DisplayText");
            }
        }

        public string ImageSource
        {
            get
            {
                return _ImageSource;
            }
            set
            {
                _ImageSource = value;
                OnPropertyChanged("ImageSource");
            }
        }

        public AlertCollection Alerts
        {
            get
            {
                return _Alerts;
            }
            set
            {
                _Alerts = value;
                OnPropertyChanged("Alerts");
            }
        }

        public bool AcknowledgedAll
        {
            get
            {
                return _AcknowledgedAll;
            }
            set
            {
                _AcknowledgedAll = value;
                OnPropertyChanged("AcknowledgedAll");
            }
        }

        public Visibility Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                _Visible = value;
                OnPropertyChanged("Visible");
            }
        }

        public AlertGroup(string groupName, ILogger logger)
            : base(logger)
        {
            _Alerts = new AlertCollection();
            _GroupName = groupName;
            _Log  = logger;
        }

        public bool EnableAcknowledgedAll
        {
            get
            {
                return _EnableAcknowledgedAll;
            }
            set
            {
                _EnableAcknowledgedAll = value;
                OnPropertyChanged("EnableAcknowledgedAll");
            }
        }

        public void UpdateAlerts(ItemValueResultCollection resultCollection)
        {
            bool isCurrentlyActive;

            foreach (var alert in _Alerts)
            {
                if (alert == null)
                {
                    _Log.Error("AlertGroup :: UpdateAlerts : Failed to get Alert from Alert Collection. Alert is Null");
                    continue;
                }

                // Records the visibility from before this update so that only transitions reach
                // the widget: an alert that was Collapsed and now reads "True" gets ActivateWidget
                // once, and a second "True" on the next update makes no call.
                isCurrentlyActive = alert.Visible == Visibility.Visible ? true : false;

                // An alert with no entry in the results, or a null results collection, is hidden
                // rather than left as it was.
                if (resultCollection != null && resultCollection.Contains(alert.Name))
                {
                    var itemValueResult = resultCollection[alert.Name];
                    if (itemValueResult == null || itemValueResult.Value == null)
                    {
                        alert.Visible = Visibility.Collapsed;
                    }
                    else
                    {
                        bool val = false;
                        // Boolean.TryParse accepts only "True" or "False" in any letter case, so a
                        // value such as 1 fails here.
                        if (!Boolean.TryParse(itemValueResult.Value.ToString(), out val))
                        {
                            if (_Log != null)
                                _Log.Error(String.Format("AlertGroup:: UpdateAlerts :Failed to get converted value. Value {0} is not able to convert to bool type", itemValueResult.Value));
                            // A value that cannot be parsed ends the whole update: later alerts
                            // and the group's Visible keep their previous values.
                            return;
                        }

                        alert.Visible = val ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
                else
                {
                    alert.Visible = Visibility.Collapsed;
                }

                // Without content the alert's visibility is still updated, but no widget is
                // activated or deactivated.
                if (alert.AlertContent == null)
                {
                    continue;
                }

                if (alert.Visible == Visibility.Visible)
                {
                    if (!isCurrentlyActive)
                    {
                        alert.AlertContent.ActivateWidget();
                    }                    
                }
                else
                {
                    if (isCurrentlyActive)
                    {
                        alert.AlertContent.DeactivateWidget();
                    }
                }
            }

            // The group is visible while at least one alert is visible; an empty alert collection
            // leaves it collapsed.
            Visible = _Alerts.Where(A => A.Visible == Visibility.Visible).FirstOrDefault() != null ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void Dispose(bool disposable)
        {
            if (disposable && Alerts != null)
            {
                Alerts.Dispose();
                // Clearing through the property rather than the field also notifies bound views
                // that Alerts is gone.
                Alerts = null;
            }

            base.Dispose(disposable);
        }
    }
}
