/*
 * Shows a process variable chosen through an enumeration data item, together with its unit. Each
 * time the enumeration value is read, OnDataItemRead looks up the chosen variable's definition and
 * refreshes the tooltip from its description. When the selection differs from the one held in
 * _OldPV, it points the label data item at the new variable and reads the variable's value, and
 * its unit if needed, from the device asynchronously. The unit text comes from a fixed-unit
 * variable's label, a string value read from the device, or a numeric unit code turned into text
 * through FDADeviceConfiguration. Initialize sets the width, and a culture change reapplies the
 * labels.
 */
namespace SOLRELIO.Controls
{
    #region using...

    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.Util;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    #endregion

    /// <summary>
    /// Interaction logic for PVText.xaml
    /// </summary>
    public partial class PVText : DataControl
    {
        #region Fields..

        /// <summary>
        /// Last enumeration selection handled; reads that bring the same selection refresh only the
        /// tooltip.
        /// </summary>
        SOLRELIO.Client.EnumItem _OldPV;
        #endregion

        #region Constructor

        public PVText()
        {
            InitializeComponent();
            base.Text = string.Empty;
        }

        #endregion

        #region DataControl Implementation
        public override void OnCultureChanged(string culture)
        {
            // The base handles the culture switch first, then the labels, including the unit
            // label, are re-resolved in the new culture.
            base.OnCultureChanged(culture);

            //unit label
            ApplyLabels();
        }

        /// <summary>
        /// Updates the tooltip from the selected process variable's description and, when the selection changes,
        /// points the label DataItem to it and reads its value and unit from the device.
        /// </summary>
        protected override void OnDataItemRead()
        {
            var enumDataItem = DataItem as EnumDataItem;

            if (enumDataItem == null || enumDataItem.CurrentEnumDataValue == null)
            {
                _Log.Error(string.Format("PVText :: DataItemHasChanged : Failed to typecast dataItem {0} as EnumDataItem. Enum DataItem is Null", DataItem.Name), LogType.Application);
                return;
            }

            if (Device == null)
            {
                _Log.Error(string.Format("PVText :: DataItemHasChanged : DataItem changed failed for {0}. Device is Null", enumDataItem.Name), LogType.Application);
                return;
            }

            // The selected enumeration value's Name is used as the process variable's name.
            var pvDefinition = Device.GetVariableDefinition(enumDataItem.CurrentEnumDataValue.Name);

            if (pvDefinition == null)
            {
                _Log.Error(string.Format("PVText :: DataItemHasChanged : Failed to get varaible definition for dataItem {0}. DataItem Definition is Null", enumDataItem.Name), LogType.Application);
                return;
            }

            var pvDefinitionControl = Definition as PVWaveTextDefinition;

            if (pvDefinitionControl == null)
            {
                _Log.Error(string.Format("PVText :: DataItemHasChanged : Failed to typecast Control definition {0} as PVWaveText Definition. PVWaveText Definition is Null", Definition), LogType.Application);
                return;
            }

            if (Controller == null || Controller.ResourceProvider == null)
            {
                _Log.Error(string.Format("PVText :: DataItemHasChanged : Failed to get string for DataItem {0}. Controller is Null", pvDefinition.Name), LogType.Application);
                return;
            }

            // The description is a resource key, resolved through the controller's resource
            // provider.
            if (!string.IsNullOrEmpty(pvDefinition.Description))
            {
                Text.ToolTip = Controller.ResourceProvider.GetString(pvDefinition.Description);
            }
            else
            {
                // With no description, a collapsed tooltip replaces any earlier one, so no empty
                // tooltip shows.
                ToolTip labelToolTip = new ToolTip();
                labelToolTip.Visibility = Visibility.Collapsed;
                Text.ToolTip = labelToolTip;
            }

            // This check follows the tooltip update, so the tooltip is refreshed on every read
            // even when the selection is unchanged.
            if (enumDataItem.CurrentEnumDataValue == _OldPV)
            {
                return;
            }

            // The selection is recorded before the label lookup and the read, so a later read with
            // the same selection returns at the check above even if the steps below stop early.
            _OldPV = enumDataItem.CurrentEnumDataValue;

            //Update label DataItem
            SetLabelDataItem(enumDataItem.CurrentEnumDataValue.Name);

            if (_LabelDataItem == null || _LabelDataItem.Definition == null)
            {
                _Log.Error(string.Format("PVText :: DataItemHasChanged : DataItem changed failed for {0}. Label DataItem is Null", enumDataItem.Name), LogType.Application);
                return;
            }
            //Read dataItems From backend
            SOLRELIO.Data.ItemCollection itemCollection = new SOLRELIO.Data.ItemCollection();
            // The label variable is always requested; its unit is added below only when it is not
            // a fixed unit.
            itemCollection.Add(new Item(_LabelDataItem.Name));
            if (!string.IsNullOrEmpty(_LabelDataItem.Definition.Unit))
            {
                //Fixed unit 
                if (Device != null && Device.ResourceProvider != null)
                {
                    // The Unit property names another variable; a FixedUnitVariable with a label
                    // gives the unit text at once from resources without a device read. If Device
                    // or its resource provider is null, the unit is neither resolved nor
                    // requested.
                    var designRuleVariableDef = Device.GetVariableDefinition(_LabelDataItem.Definition.Unit);

                    if (designRuleVariableDef != null && designRuleVariableDef.TypeOf == "FixedUnitVariable" && !string.IsNullOrEmpty(designRuleVariableDef.Label))
                    {
                        UnitText = Device.ResourceProvider.GetString(designRuleVariableDef.Label);
                    }
                    else
                    {
                        itemCollection.Add(new Item(_LabelDataItem.Definition.Unit));
                    }
                }
            }

            if (Device == null)
            {
                return;
            }

            // The callback runs when the read completes, which can be after this method has
            // returned.
            Device.ReadAsync(new OperationContext { OperationMode = Device.OperationMode }, itemCollection,
              delegate(ReadResponse readResponse)
              {
                  if (readResponse != null && readResponse.ResultCollection != null)
                  {
                      if (readResponse.ResultCollection.Contains(_LabelDataItem.Name))
                      {
                          // Copies the returned value into the label data item so the display
                          // shows it.
                          _LabelDataItem.Value = readResponse.ResultCollection[_LabelDataItem.Name].Value;
                      }

                      if (!string.IsNullOrEmpty(_LabelDataItem.Definition.Unit) &&
                        readResponse.ResultCollection.Contains(_LabelDataItem.Definition.Unit))
                      {
                          var unitValue = readResponse.ResultCollection[_LabelDataItem.Definition.Unit].Value;

                          if (unitValue != null)
                          {
                              //If unit is a fixed unit, the value is returned as string
                              if (unitValue is string)
                              {
                                  // A string result is used directly as the unit text.
                                  UnitText = unitValue.ToString();
                              }
                              else
                              {
                                  // A numeric unit code, for example 3, is parsed to an int and
                                  // passed with the label's name to GetUnitText, and the key it
                                  // returns is resolved to localized text; a value that will not
                                  // parse leaves UnitText unchanged.
                                  int unitValueInt = -1;
                                  if (!int.TryParse(unitValue.ToString(), out unitValueInt))
                                  {
                                      _Log.Error(string.Format("PVText :: DataItemHasChanged : Failed to get Unit text from FDADeviceConfiguration. Unit value {0} is not able to convert to integer type", unitValue), LogType.Application);
                                      return;
                                  }

                                  if (Device != null && Device.ResourceProvider != null && Device.FDADeviceConfiguration != null && !string.IsNullOrEmpty(_LabelDataItem.Name))
                                  {
                                      //get unit text from FDADeviceConfiguration
                                      var unitText = Device.FDADeviceConfiguration.GetUnitText(_LabelDataItem.Name, unitValueInt);
                                      if (!string.IsNullOrEmpty(unitText))
                                      {
                                          UnitText = Device.ResourceProvider.GetString(unitText);
                                      }
                                  }
                              }
                          }
                      }
                  }
              });

            // Hidden as soon as the read is issued, without waiting for the callback.
            StatusImage.Visibility = Visibility.Hidden;
            return;
        }        

        public override void Initialize()
        {
            base.Initialize();

            //default Label
            LabelText = string.Empty;
            // Lets bindings in the XAML resolve against this control.
            DataContext = this;

            var pvDefinition = Definition as PVWaveTextDefinition;

            if (pvDefinition == null)
            {
                _Log.Error(string.Format("PVText :: Initialize : Failed to typecast Control definition {0} as PVWaveText Definition. PVWaveText Definition is Null", Definition), LogType.Application);
                return;
            }

            // A width of -1 keeps the text element's current width.
            Text.Width = (pvDefinition.Width != -1) ? pvDefinition.Width : Text.Width; 
        }

        #endregion

        #region Private Members

        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (_OldPV != null)
                {
                    // Dropping the reference means no earlier selection is held after disposal.
                    _OldPV = null;
                }
            }
            base.Dispose(disposable);
        }
        #endregion
    }
}
