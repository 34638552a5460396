using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Configuration;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>How a data control lays out its label, value and unit.</summary>
    public enum ControlStyle
    {
        Plain,
        Line,
        Wave,
        TextUnit
    }

    /// <summary>
    /// The WPF base of the controls that show a data item of their widget: its value as Text, its
    /// label and unit as LabelText and UnitText, which the control's XAML binds to. The item and
    /// its limits come from the widget controller; a derived control reacts to their changes.
    /// </summary>
    public class DataControl : UserControl, IControl, INotifyPropertyChanged
    {
        protected ILogger _Log;
        protected DataItem _LabelDataItem;
        private DataItem _DataItem;
        private DataItem _UnitDataItem;
        private DataItem _LowerLimitDataItem;
        private DataItem _UpperLimitDataItem;
        private string _Text = string.Empty;
        private string _LabelText = string.Empty;
        private string _UnitText = string.Empty;
        private bool _Enabled = true;
        private bool _Visible = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public ControlDefinition Definition { get; set; }
        public IWidgetController Controller { get; set; }
        public IClientDevice Device { get; set; }
        public ILogger Logger { get { return _Log; } set { _Log = value; } }
        public ControlStyle ControlType { get; set; }

        /// <summary>The item shown; setting it moves the change handlers to the new item.</summary>
        public DataItem DataItem
        {
            get { return _DataItem; }
            set
            {
                Hook(_DataItem, false, DataItemPropertyChanged);
                _DataItem = value;
                Hook(_DataItem, true, DataItemPropertyChanged);
                UpdateText();
            }
        }

        public string Text
        {
            get { return _Text; }
            set { _Text = value; OnPropertyChanged("Text"); }
        }

        public string LabelText
        {
            get { return _LabelText; }
            set { _LabelText = value; OnPropertyChanged("LabelText"); }
        }

        public string UnitText
        {
            get { return _UnitText; }
            set { _UnitText = value; OnPropertyChanged("UnitText"); }
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                _Enabled = value;
                Dispatcher.Invoke(new Action(() => IsEnabled = value));
            }
        }

        public bool Visible
        {
            get { return _Visible; }
            set
            {
                _Visible = value;
                Dispatcher.Invoke(new Action(() => Visibility = value ? Visibility.Visible : Visibility.Collapsed));
            }
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>Takes the definition's state and item; a derived control lays itself out after.</summary>
        public virtual void Initialize()
        {
            if (Definition == null)
            {
                return;
            }
            IsEnabled = _Enabled = Definition.Enabled;
            _Visible = Definition.Visible;
            Visibility = _Visible ? Visibility.Visible : Visibility.Collapsed;
            if (!string.IsNullOrEmpty(Definition.DataItem))
            {
                SetDataItem(Definition.DataItem);
            }
        }

        /// <summary>Shows the controller's item of this name, with its unit and limit items.</summary>
        protected void SetDataItem(string name)
        {
            if (Controller == null || string.IsNullOrEmpty(name))
            {
                _Log.Error(string.Format("DataControl::SetDataItem: no data item {0} without a controller", name), LogType.FileOnly);
                return;
            }
            if (DataItem != null && DataItem.Name == name)
            {
                return;
            }
            DataItem = Controller.GetOrCreateBindableDataItem(name);
            if (DataItem == null)
            {
                return;
            }
            SetUnitDataItem(DataItem.Definition.Unit);
            Hook(_LowerLimitDataItem, false, LowerLimitDataItemPropertyChanged);
            Hook(_UpperLimitDataItem, false, UpperLimitDataItemPropertyChanged);
            _LowerLimitDataItem = string.IsNullOrEmpty(DataItem.Definition.LowerLimit) ? null : Controller.GetOrCreateBindableDataItem(DataItem.Definition.LowerLimit);
            _UpperLimitDataItem = string.IsNullOrEmpty(DataItem.Definition.UpperLimit) ? null : Controller.GetOrCreateBindableDataItem(DataItem.Definition.UpperLimit);
            Hook(_LowerLimitDataItem, true, LowerLimitDataItemPropertyChanged);
            Hook(_UpperLimitDataItem, true, UpperLimitDataItemPropertyChanged);
        }

        /// <summary>Shows the value of the item of this name in place of the control's own item.</summary>
        protected void SetLabelDataItem(string name)
        {
            Hook(_LabelDataItem, false, OnTextItemChanged);
            _LabelDataItem = Controller == null || string.IsNullOrEmpty(name) ? null : Controller.GetOrCreateBindableDataItem(name);
            Hook(_LabelDataItem, true, OnTextItemChanged);
            UpdateText();
        }

        /// <summary>Shows this unit text; callable from any thread.</summary>
        public void SetUnitLabel(string unitText)
        {
            Dispatcher.Invoke(new Action(() => UnitText = unitText));
        }

        /// <summary>The unit is the text of the item of this name; an empty name shows no unit.</summary>
        public void SetUnitDataItem(string name)
        {
            Hook(_UnitDataItem, false, OnUnitItemChanged);
            _UnitDataItem = Controller == null || string.IsNullOrEmpty(name) ? null : Controller.GetOrCreateBindableDataItem(name);
            Hook(_UnitDataItem, true, OnUnitItemChanged);
            UnitText = _UnitDataItem == null ? string.Empty : _UnitDataItem.Text;
        }

        private static void Hook(DataItem item, bool attach, PropertyChangedEventHandler handler)
        {
            if (item == null)
            {
                return;
            }
            if (attach)
            {
                item.PropertyChanged += handler;
            }
            else
            {
                item.PropertyChanged -= handler;
            }
        }

        private void OnTextItemChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateText();
        }

        private void OnUnitItemChanged(object sender, PropertyChangedEventArgs e)
        {
            UnitText = _UnitDataItem == null ? string.Empty : _UnitDataItem.Text;
        }

        /// <summary>Text follows the label item when there is one, else the control's item.</summary>
        protected void UpdateText()
        {
            DataItem item = _LabelDataItem ?? DataItem;
            Text = item == null ? string.Empty : item.Text;
        }

        /// <summary>The label of the definition, else of the item, in the current language.</summary>
        protected void ApplyLabels()
        {
            string label = Definition == null ? null : Definition.Label;
            if (!string.IsNullOrEmpty(label))
            {
                LabelText = Device != null && Device.ResourceProvider != null ? Device.ResourceProvider.GetString(label) : label;
            }
            else if (DataItem != null)
            {
                LabelText = DataItem.Label;
            }
            OnUnitItemChanged(this, null);
        }

        /// <summary>Sets the margin of "left,top,right,bottom"; other text leaves it as it is.</summary>
        protected void SetMargin(ControlDefinition definition)
        {
            double[] sides = definition == null || string.IsNullOrEmpty(definition.Margin) ? new double[0]
                : definition.Margin.Split(',').Select(s => { double d; return double.TryParse(s, out d) ? d : double.NaN; }).ToArray();
            if (sides.Length < 4 || sides.Take(4).Any(double.IsNaN))
            {
                return;
            }
            Margin = new Thickness(sides[0], sides[1], sides[2], sides[3]);
        }

        protected void SetHorizontalAlignment(string alignment)
        {
            HorizontalAlignment value;
            if (Enum.TryParse(alignment, true, out value))
            {
                HorizontalAlignment = value;
            }
        }

        protected void SetVerticalAlignment(string alignment)
        {
            VerticalAlignment value;
            if (Enum.TryParse(alignment, true, out value))
            {
                VerticalAlignment = value;
            }
        }

        /// <summary>Lays the control out for its ControlType.</summary>
        protected virtual void ApplyControlState()
        {
        }

        public virtual void OnCultureChanged(string culture)
        {
        }

        /// <summary>The item's value was read; runs on the control's thread.</summary>
        protected virtual void OnDataItemRead()
        {
        }

        /// <summary>Updates Text and, for a new value, hands the control OnDataItemRead on its thread.</summary>
        protected virtual void DataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateText();
            if (e.PropertyName == "Value")
            {
                Dispatcher.BeginInvoke(new Action(OnDataItemRead));
            }
        }

        protected virtual void LowerLimitDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected virtual void UpperLimitDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>Stops following the items.</summary>
        public virtual void Close()
        {
            DataItem = null;
            SetLabelDataItem(null);
            SetUnitDataItem(null);
            Hook(_LowerLimitDataItem, false, LowerLimitDataItemPropertyChanged);
            Hook(_UpperLimitDataItem, false, UpperLimitDataItemPropertyChanged);
            _LowerLimitDataItem = _UpperLimitDataItem = null;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
        }
    }
}
