/*
 * Shows a device data item on a circular gauge and keeps the inner GuageText control's needle
 * value, scale limits and optimal-range colours in step with that item and its gauge definition.
 * Initialize binds the data item, reads the gauge type from the GaugeControlDefinition, starts the
 * scale at 0–100 and applies static limits; the Loaded handler then runs the type and range setup
 * again. A "Dynamic" gauge takes its limits from two other controller items named by the variable
 * definition, and recomputes them whenever either item's Value changes. Readings arrive through
 * OnDataItemRead and ValueChanged, which move the work onto the control's dispatcher thread.
 * SetLimits replays the current reading each time it moves the limits.
 */
using SOLRELIO.Common;
using SOLRELIO.Device;
using SOLRELIO.Util;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for Guage.xaml
    /// </summary>
    public partial class Guage : DataControl
    {
        #region Member variables

        /// <summary>
        /// Registered without metadata, so it starts at 0. Because the control sets itself as its
        /// own DataContext, bindings can reach it.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(Guage));

        /// <summary>
        /// The limit and optimal-range properties are typed float, so they must be set through the
        /// float wrappers below. WPF rejects SetValue with a boxed value of another type, such as a
        /// double.
        /// </summary>
        public static readonly DependencyProperty MinimumValueProperty = DependencyProperty.Register("MinimumValue", typeof(float), typeof(SOLRELIO.Controls.Guage),
            new UIPropertyMetadata());

        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register("MaximumValue", typeof(float), typeof(SOLRELIO.Controls.Guage),
            new UIPropertyMetadata());

        public static readonly DependencyProperty OptimalRangeMinValueProperty = DependencyProperty.Register("OptimalRangeMinValue", typeof(float), typeof(SOLRELIO.Controls.Guage),
            new UIPropertyMetadata());

        public static readonly DependencyProperty OptimalRangeMaxValueProperty = DependencyProperty.Register("OptimalRangeMaxValue", typeof(float), typeof(SOLRELIO.Controls.Guage),
            new UIPropertyMetadata());

        
        /// <summary>
        /// Compared only with the exact strings "Static" and "Dynamic". Any other value, including
        /// the empty string it holds until Initialize runs, makes SetGuageType do nothing.
        /// </summary>
        private string _GaugeType = string.Empty;

        private string _SubscriptionName = string.Empty;

        //Variable name of the lower limit item
        private string _LowerLimitItemName = string.Empty;

        //Variable name of the upper limit item
        private string _UpperLimitItemName = string.Empty;

        

        //Store the last good valid value. 
        float _OldLowerLimit;
        /// <summary>
        /// Both limits start at 0 and are compared as a pair in the dynamic branch. A pair equal to
        /// the stored one is not applied again, and an invalid pair resets both to 0.
        /// </summary>
        float _OldUpperLimit;

        #endregion Member Variables

        #region Properties

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Assigned by SetLimits and SetMinimumGaugeRange, and copied into GuageText.MinValue and
        /// MaxValue right after, so the two are kept equal by those methods.
        /// </summary>
        public float MinimumValue
        {
            get { return (float)GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }

        public float MaximumValue
        {
            get { return (float)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }

        public float OptimalRangeMinValue
        {
            get { return (float)GetValue(OptimalRangeMinValueProperty); }
            set { SetValue(OptimalRangeMinValueProperty, value); }
        }

        public float OptimalRangeMaxValue
        {
            get { return (float)GetValue(OptimalRangeMaxValueProperty); }
            set { SetValue(OptimalRangeMaxValueProperty, value); }
        }
        #endregion Properties

        #region Public Member Functions

        //Constructor
        public Guage()
        {
            // Subscribed after InitializeComponent, so GuageText and the other named parts exist
            // by the time the Loaded handler uses them.
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(GuageControl_Loaded);
        }

        /// <summary>
        /// This function would be trigger, once the Guage Control is loaded
        /// Initialize the fields of Guage Control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GuageControl_Loaded(object sender, RoutedEventArgs e)
        {
            //Set Gauge type
            SetGuageType(_GaugeType);

            //Set Low and High optimal range
            SetOptimalRanges();

            // Points bindings at this control's own dependency properties. Child controls inherit
            // it, and GuageDataContextChanged relies on that to find the parent gauge.
            this.DataContext = this;

        }

        protected override void OnDataItemRead()
        {
            // A missing item or reading leaves the needle where it is and only logs.
            if (DataItem == null || DataItem.DeviceValue == null)
            {
                _Log.Error("Guage:: DataItemHasChanged :DataItem changed event failed. DataItem is Null");
                return;
            }
            // The Equals call only matches a boxed double NaN. That value goes straight to the
            // needle and skips the float parse in ValueChanged.
            if (DataItem.DeviceValue.Equals(double.NaN))
            {
                GuageText.CurrentValue = double.NaN;
            }
            else
            {
                ValueChanged(DataItem.DeviceValue);
            }
        }

        /// <summary>
        /// The value is parsed from its ToString text, so a boxed int, double or numeric string all
        /// work. A null value is shown as 0, while text that does not parse leaves the display
        /// unchanged.
        /// </summary>
        public void ValueChanged(object newValue)
        {
            float floatValue = 0.0f;

            if (newValue != null)
            {
                if (!float.TryParse(newValue.ToString(), out floatValue))
                {
                    _Log.Error(string.Format("Guage::ValueChanged: DataItem changed event failed. Value {0} is not able to convert to float type", newValue));
                    return;
                }
            }
            // The first write runs inline when the caller is already on the UI thread; otherwise
            // it is marshalled and blocks until it is done.
            if (Dispatcher.CheckAccess())
            {
                GuageText.CurrentValue = floatValue;
                GuageText.UpdateLayout();
            }
            else
            {
                Dispatcher.Invoke(new Action(delegate
                {
                    GuageText.CurrentValue = floatValue;
                    GuageText.UpdateLayout();
                }));
            }

            // This block always runs through the dispatcher. If the stored value equals the parsed
            // reading, or the reading is 0, it is nudged up by 0.00001. For example, a reading of
            // 42 is stored as 42, then becomes 42.00001. Each call first resets the value to the
            // plain reading, so the nudge never builds up across calls. Only a stored value that
            // differs from a non-zero reading is written back unchanged.
            Dispatcher.Invoke(new Action(delegate
            {
                if (floatValue != GuageText.CurrentValue && floatValue != 0)
                {
                    GuageText.CurrentValue = GuageText.CurrentValue;
                }
                else
                {
                    GuageText.CurrentValue = GuageText.CurrentValue + 0.00001;
                }
                GuageText.UpdateLayout();
            }));
        }

        /// <summary>
        /// This function is used to 
        /// 1. To initialize the Gauge Control 
        /// 2. add the data item to the gauge by subscribing event
        /// </summary>
        public override void Initialize()
        {
            // Validation comes after the base call, so the base initialization runs even when the
            // definition turns out to be unusable.
            base.Initialize();
            if (Definition == null || Definition.DataItem == null)
            {
                _Log.Error("Guage::Initialize: Failed to initialize. Definition is Null");
                return;
            }
            GaugeControlDefinition controlDefinition = Definition as GaugeControlDefinition;
            if (controlDefinition == null)
            {
                _Log.Error("Guage::Initialize: Failed to typecast Control Definition as Gauge Control Definition. Gauge Control Definition is Null");
                return;
            }
            GuageText.IsWaitingForCallback = false;
            // The data item must be set before SetGuageType runs. The dynamic branch needs
            // DataItem.Name, and SetLimits replays DataItem.DeviceValue.
            SetDataItem(Definition.DataItem);
            UpdateText();
            // Same object as controlDefinition, cast a second time.
            _GaugeType = (Definition as GaugeControlDefinition).GuageType;
            SetMargin(controlDefinition);
            SetHorizontalAlignment(controlDefinition.HorizontalAlignment);

            // Every gauge starts on a 0–100 scale; a static gauge then applies its configured
            // limits. The Loaded handler calls SetGuageType again with the same type.
            SetMinimumGaugeRange();

            //SET STATIC LIMIT
            if (_GaugeType == "Static")
            {
                // A dynamic gauge is not set up here. Its limits come from the Loaded handler and
                // from the two limit-change handlers, after the 0–100 scale set just above.
                SetGuageType(_GaugeType);
            }

            //Set Low and High optimal range
            SetOptimalRanges();

            this.DataContext = this;
        }

        #endregion Public Member Functions

        #region Private Member Functions

        /// <summary>
        /// Applies the scale for the given type. "Static" parses fixed limit strings from the
        /// definition. "Dynamic" reads the current values of the items named as the variable's
        /// limits. Both paths finish by calling SetLimits and then SetGuageScale, and any failure
        /// returns early, leaving the previous scale in place.
        /// </summary>
        private void SetGuageType(string guageType)
        {
            if (!string.IsNullOrEmpty(guageType))
            {
                switch (guageType)
                {
                    case "Static":
                        #region STATIC

                        // An empty limit string leaves its limit at 0. With Definition null, both
                        // limits stay 0 and the scale becomes 0 to 0.
                        float upperLimitFloat = 0;
                        float lowerLimitFloat = 0;

                        if (Definition != null && !string.IsNullOrEmpty((Definition as GaugeControlDefinition).LowerLimit))
                        {
                            if (!float.TryParse((Definition as GaugeControlDefinition).LowerLimit, out lowerLimitFloat))
                            {
                                _Log.Debug(string.Format("Guage::SetGuageType: Failed to set Gauge limit. Gauge Definition {0} lowerlimit value is not able to convert to float type",
                                    Definition.DataItem));
                                // One bad limit string means neither limit is applied, even if the
                                // other one parsed.
                                return;
                            }
                        }
                        if (Definition != null && !string.IsNullOrEmpty((Definition as GaugeControlDefinition).UpperLimit))
                        {
                            if (!float.TryParse((Definition as GaugeControlDefinition).UpperLimit, out upperLimitFloat))
                            {
                                _Log.Debug(string.Format("Guage::SetGuageType: Failed to set Gauge limit. Gauge Definition {0} upperlimit value is not able to convert to float type",
                                    Definition.DataItem));
                                return;
                            }
                        }

                        // SetLimits does not redraw the scale itself, so the flag and the
                        // SetGuageScale call must follow it.
                        SetLimits(lowerLimitFloat, upperLimitFloat);
                        GuageText._CanApplyScale = true;
                        GuageText.SetGuageScale();

                        break;

                        #endregion
                    case "Dynamic":
                        #region DYNAMIC

                        // Cleared before the null checks, so the fixed-limit flag is off even when
                        // the steps below bail out.
                        GuageText.IsFixedLimit = false; 

                        if (Controller == null || Controller.Device == null || DataItem == null || string.IsNullOrEmpty(DataItem.Name))
                        {
                            _Log.Error(string.Format("Guage::SetGuageType : Failed to set the Gauge limit for variable. Controller or Device or DataItem is Null"));
                            return;
                        }

                        // The variable definition holds the names of the items that carry the
                        // limits, not the limit values.
                        VariableDefinition varDef = Controller.Device.GetVariableDefinition(DataItem.Name);
                        if (varDef == null || string.IsNullOrEmpty(varDef.LowerLimit) || string.IsNullOrEmpty(varDef.UpperLimit))
                        {
                            _Log.Error(string.Format("Guage::SetGuageType : Failed to get variable definition for variable {0}. Variable definition is Null", DataItem.Name));
                            return;
                        }
                        _LowerLimitItemName = varDef.LowerLimit;
                        _UpperLimitItemName = varDef.UpperLimit;

                        DataItem lowerLimitDataItem = Controller.GetItem(_LowerLimitItemName);
                        DataItem upperLimitDataItem = Controller.GetItem(_UpperLimitItemName);

                        // If either limit item or its value is missing, the method returns here
                        // without logging and the scale stays as it was.
                        if (lowerLimitDataItem != null && upperLimitDataItem != null && lowerLimitDataItem.Value != null && upperLimitDataItem.Value != null)
                        {
                            object tempLowerLimit = lowerLimitDataItem.Value;
                            object tempUpperLimit = upperLimitDataItem.Value;

                            if (tempLowerLimit != null && tempUpperLimit != null)
                            {
                                float iLowerLimit = 0.0f, iUpperLimit = 0.0f;

                                if (!float.TryParse(tempLowerLimit.ToString(), out iLowerLimit))
                                {
                                    _Log.Error(string.Format("Guage::SetGuageType: Failed to set the Gauge limit. Gauge Definition {0} lowerlimit value {1} is not able to convert to float type",
                                        Definition.DataItem, tempLowerLimit));
                                    return;
                                }

                                if (!float.TryParse(tempUpperLimit.ToString(), out iUpperLimit))
                                {
                                    _Log.Error(string.Format("Guage::SetGuageType: Failed to set the Gauge limit. Gauge Definition {0} upperlimit value {1} is not able to convert to float type",
                                        Definition.DataItem, tempUpperLimit));
                                    return;
                                }

                                // The double values are used only for the ordering and infinity
                                // test below. The float values are what get applied.
                                double dLowerLimit = 0.0, dUpperLimit = 0.0;
                                if (!double.TryParse(tempLowerLimit.ToString(), out dLowerLimit))
                                {
                                    _Log.Error(string.Format("Guage::SetGuageType: Failed to set the Gauge limit. Gauge Definition {0} lowerlimit value {1} is not able to convert to double type",
                                        Definition.DataItem, tempLowerLimit));
                                    return;
                                }
                                if (!double.TryParse(tempUpperLimit.ToString(), out dUpperLimit))
                                {
                                    _Log.Error(string.Format("Guage::SetGuageType: Failed to set the Gauge limit. Gauge Definition {0} upperlimit value {1} is not able to convert to double type",
                                        Definition.DataItem, tempUpperLimit));
                                    return;
                                }

                                //Gauge scale would be displayed between 0-100 if lower limit is greater than upper limit or either value a infinitive no.
                                if (dLowerLimit >= dUpperLimit || double.IsInfinity(dLowerLimit) || double.IsInfinity(dUpperLimit))
                                {
                                    // Clearing the stored pair makes the next valid pair count as
                                    // a change, so it is applied even if it matches the pair used
                                    // before the invalid one. Example: lower 10 and upper 5 fail
                                    // the test and give 0–100; a later 0 and 50 is then applied.
                                    _OldLowerLimit = _OldUpperLimit = 0;
                                    SetMinimumGaugeRange();
                                    return;
                                }

                                // The same strings are parsed again, so this gives the same floats
                                // as the checks above.
                                if (tempLowerLimit != null && tempUpperLimit != null)
                                {
                                    if (!float.TryParse(tempLowerLimit.ToString(), out iLowerLimit))
                                    {
                                        _Log.Error(string.Format("Guage::SetGuageType: Failed to set the Gauge limit. Gauge Definition {0} lowerlimit value {1} is not able to convert to float type",
                                            Definition.DataItem, iLowerLimit));
                                        return;
                                    }
                                    if (!float.TryParse(tempUpperLimit.ToString(), out iUpperLimit))
                                    {
                                        _Log.Error(string.Format("Guage::SetGuageType: Failed to set the Gauge limit. Gauge Definition {0} upperlimit value {1} is not able to convert to float type",
                                            Definition.DataItem, iUpperLimit));
                                        return;
                                    }
                                    // Only a changed pair rescales the gauge. Starting from 0 and
                                    // 0, a first pair of 0 and 50 is applied because the upper
                                    // limit differs; repeating 0 and 50 is skipped.
                                    if (_OldLowerLimit != iLowerLimit || _OldUpperLimit != iUpperLimit)
                                    {
                                        _OldLowerLimit = iLowerLimit;
                                        _OldUpperLimit = iUpperLimit;
                                        SetLimits(iLowerLimit, iUpperLimit);
                                        GuageText._CanApplyScale = true;
                                        GuageText.SetGuageScale();
                                    }
                                }
                            }
                        }
                        break;

                        #endregion
                }
            }
        }

        /// <summary>
        /// This function is used to set minium gauge range
        /// </summary>
        private void SetMinimumGaugeRange()
        {
            // The fallback scale. It does not touch the stored dynamic pair; only the
            // invalid-limit branch clears that.
            MinimumValue = 0;
            MaximumValue = 100;
            GuageText.MinValue = MinimumValue;
            GuageText.MaxValue = MaximumValue;
            GuageText._CanApplyScale = true;
            GuageText.SetGuageScale();
        }

        /// <summary>
        /// This function is used to set lower and upper limit
        /// </summary>
        /// <param name="lowerLimit"></param>
        /// <param name="upperLimit"></param>
        public void SetLimits(float lowerLimit, float upperLimit)
        {
            MinimumValue = lowerLimit;
            MaximumValue = upperLimit;
            GuageText.MinValue = MinimumValue;
            GuageText.MaxValue = MaximumValue;
            // Replays the last reading so the needle is placed again on the new scale. This also
            // runs the 0.00001 nudge in ValueChanged.
            if (DataItem != null && DataItem.DeviceValue != null)
            {
                ValueChanged(DataItem.DeviceValue);
            }
        }

        /// <summary>
        /// This function is used to set hgih and low optimal range
        /// </summary>
        private void SetOptimalRanges()
        {
            // Set optimal range, low and high
            if (Definition != null && !string.IsNullOrEmpty((Definition as GaugeControlDefinition).OptimalRangeLow))
            {
                // Default Color assignments
                GuageText.OptimalRangeColor = Colors.Green;
                // These colours are set before OptimalRangeLow is parsed, so a parse failure still
                // leaves them applied while OptimalRangeMinValue keeps its earlier value.
                GuageText.BelowOptimalRangeColor = Colors.Red;
                GuageText.DialTextColor = Colors.White;

                float iVal = 0;
                if (!float.TryParse((Definition as GaugeControlDefinition).OptimalRangeLow, out iVal))
                {
                    _Log.Error(string.Format("Guage::SetOptimalRanges: Failed to set Optimal Range. Gauge Definition {0} lower optimal range value is not able to convert to float type",
                        Definition.DataItem));
                    return;
                }
                // Only set once the low bound parses; the high bound is handled separately below.
                OptimalRangeMinValue = iVal;

                // With no high bound, OptimalRangeMaxValue is not touched, so it keeps its earlier
                // value, which is 0 unless it was set before.
                if (!string.IsNullOrEmpty((Definition as GaugeControlDefinition).OptimalRangeHigh))
                {
                    GuageText.AboveOptimalRangeColor = Colors.Yellow;

                    if (!float.TryParse((Definition as GaugeControlDefinition).OptimalRangeHigh, out iVal))
                    {
                        _Log.Error(string.Format("Guage::SetOptimalRanges: Failed to set Optimal Range. Gauge Definition {0} higher optimal range value is not able to convert to float type",
                            Definition.DataItem));
                        return;
                    }
                    OptimalRangeMaxValue = iVal;
                }
                else
                {
                    // Without a high bound, the region above the range is drawn black and not
                    // yellow.
                    GuageText.AboveOptimalRangeColor = Colors.Black;
                }
            }
            else
            {
                // Without a low bound, every region and the dial text use one colour, so no range
                // is highlighted.
                GuageText.OptimalRangeColor = GuageText.BelowOptimalRangeColor = GuageText.AboveOptimalRangeColor = GuageText.DialTextColor = Colors.Black;
            }
        }

        /// <summary>
        /// This function is used to set Lower limit and Upper limit when lower limit and upper limit dataitem value has been changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void LowerLimitDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Change events for other properties of the limit item are ignored, including the base
            // handling.
            if (e.PropertyName == "Value")
            {
                base.LowerLimitDataItemPropertyChanged(sender, e);

                // A static gauge ignores changes to its limit items; only a dynamic gauge reads
                // them again.
                if (_GaugeType == "Dynamic")
                {
                    // SetGuageType writes dependency properties and GuageText, so it must run on
                    // the UI thread. Invoke blocks the notifying thread until it finishes.
                    if (Dispatcher.CheckAccess())
                    {
                        SetGuageType(_GaugeType);
                    }
                    else
                    {
                        Dispatcher.Invoke(new Action(delegate
                        {
                            SetGuageType(_GaugeType);
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// This function is used to set Lower limit and Upper limit when lower limit and upper limit dataitem value has been changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void UpperLimitDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Mirrors the lower-limit handler. Either item changing triggers a full read of both
            // limits, and the stored-pair check in SetGuageType skips rescaling when nothing has
            // changed.
            if (e.PropertyName == "Value")
            {
                base.UpperLimitDataItemPropertyChanged(sender, e);

                if (_GaugeType == "Dynamic")
                {
                    if (Dispatcher.CheckAccess())
                    {
                        SetGuageType(_GaugeType);
                    }
                    else
                    {
                        Dispatcher.Invoke(new Action(delegate
                        {
                            SetGuageType(_GaugeType);
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Copies the data item from the parent gauge into this control when the sender is a
        /// CircularGaugeControl whose inherited DataContext is a Guage. Any other sender or context
        /// is ignored.
        /// </summary>
        private void GuageDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CircularGaugeControl gauge = sender as CircularGaugeControl;
            if (gauge != null)
            {
                Guage gaugeParent = gauge.DataContext as Guage;
                if (gaugeParent != null)
                    DataItem = gaugeParent.DataItem;
            }
        }

        protected override void Dispose (bool isDisposable)
        {
            if (isDisposable)
            {
                // The Loaded handler is detached only on explicit disposal. The base disposal runs
                // in both cases.
                this.Loaded -= GuageControl_Loaded;
            }
 	        base.Dispose(isDisposable);
        }
        #endregion Private Member Functions
    }
}
