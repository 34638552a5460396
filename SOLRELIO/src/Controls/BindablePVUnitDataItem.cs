using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.Localization;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// A bindable PV unit data item.
    /// </summary>
    public class BindablePVUnitDataItem : EnumDataItem
    {
        /// <summary>
        /// A collection of data items used to bind.
        /// </summary>
        private DataItemCollection _BindableItemCollection;

        /// <summary>
        /// Initializes a new instance of the <see cref="BindablePVUnitDataItem" /> class.
        /// </summary>
        /// <param name="dataItemDefinition">The data item related to the pv unit.</param>
        /// <param name="device">The device.</param>
        /// <param name="stringProvider">The string provider.</param>
        /// <param name="logger">The logger.</param>
        public BindablePVUnitDataItem(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            // The logger is stored again here so it can be used even if the base constructor does
            // not keep it in _Log.
            _Log = logger;

            _BindableItemCollection = new DataItemCollection();
        }

        /// <summary>
        /// Gets the or creates the bindable data item, Use of this logic to store the data items locally.
        /// </summary>
        /// <param name="dataItemName">Name of the data item.</param>
        /// <returns></returns>
        private DataItem GetOrCreateBindableDataItem(string dataItemName)
        {
            // Stays null when there is no device; unlike the PV item, nothing is logged in that
            // case.
            DataItem dataItem = null;

            if (_BindableItemCollection == null)
            {
                _BindableItemCollection = new DataItemCollection();
            }

            // Keyed by data item name, so repeated lookups of the same unit variable reuse one
            // item.
            if (_BindableItemCollection.Contains(dataItemName))
            {
                dataItem = _BindableItemCollection[dataItemName];
            }
            else
            {   
                if (_Device == null)
                {
                    return dataItem;
                }

                // The result is added to the cache without a null check, so a failed creation puts
                // null into the collection.
                dataItem = _Device.CreateBindableDataItem(dataItemName);

                _BindableItemCollection.Add(dataItem);
            }

            return dataItem;
        }

        /// <summary>
        /// Sets the current value and the enumeration.
        /// </summary>
        /// <param name="value">The value.</param>
        public override void SetValue(object value)
        {
            // when there is a value try to match the value to the list.
            base.SetValue(value);
            // Set once any matching path finds an enumeration entry; if it stays false, the raw
            // value is kept unmatched.
            bool enumMatchflag = false;
            try
            {
                // An EnumItem passed in directly is taken as the selection without searching the
                // enumeration.
                if (value is EnumItem)
                {
                    CurrentEnumDataValue = value as EnumItem;
                    _UserValue = CurrentEnumDataValue.Value;
                }
                else
                {
                    // enumeration may not be there.
                    if (Enumeration == null)
                    {
                        // Returning here skips the Value and Text change notifications at the end
                        // of the method.
                        return;
                    }

                    // check the list of properties to see if there is a match.
                    foreach (EnumItem enumItem in Enumeration)
                    {
                        // Values are compared by their string forms, so 3 and "3" match the same
                        // entry.
                        if (enumItem.Value.ToString() == value.ToString())
                        {
                            // Match found
                            CurrentEnumDataValue = enumItem;
                            _UserValue = CurrentEnumDataValue.Value;
                            enumMatchflag = true;
                            break;
                        }
                    }
                    // For Bool definitions, the device may send 1 or 0 while the enumeration lists
                    // True and False. "1" maps to True; any other value maps to False.
                    if (!enumMatchflag && Definition != null && Definition.DataType == "Bool")
                    {
                        try
                        {
                            string tempValue = "False";
                            // Only the exact string "1" counts as true, so "01" and "true" both
                            // map to False.
                            if (value.ToString() == "1")
                                tempValue = "True";
                            foreach (EnumItem enumItem in Enumeration)
                            {
                                // Match found
                                if (enumItem != null && enumItem.Value != null && enumItem.Value.ToString() == tempValue.ToString())
                                {
                                    CurrentEnumDataValue = enumItem;
                                    _UserValue = CurrentEnumDataValue.Value;
                                    enumMatchflag = true;
                                    break;
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            _Log.Exception("SetValue Exception occured", ex);
                        }
                    }

                    // With no match, the raw value is still stored and the current enum entry is
                    // cleared, so the display shows the value itself.
                    if (!enumMatchflag)
                    {
                        _UserValue = value;
                        CurrentEnumDataValue = null;
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("Error in SetValue ", ex);
            }

            // Both Value and Text are raised because the bound controls show either one.
            OnPropertyChanged("Value");
            OnPropertyChanged("Text");

        }

        /// <summary>
        /// Updates the related item.
        /// </summary>
        /// <param name="itemValueResult">The item value result.</param>
        public override void UpdateRelatedItem(ItemValueResult itemValueResult)
        {
            Guard.ArgumentNotNull(itemValueResult, "itemValueResult");
            // Enumeration may not be there, as in SetValue.
            if (Enumeration == null)
            {
                return;
            }

            // First, check if the item ID matches
            foreach (EnumItem item in Enumeration)
            {
                // Verify item is not null before attempting to access ToString()
                if (item.Value == null || itemValueResult.Value == null)
                {
                    // One entry with a null value stops the whole search, even if a later entry
                    // would match.
                    _Log.Error("Enumeration item value missing");
                    return;
                }

                // when the item is found in the list
                if (item.Value.ToString() == itemValueResult.Value.ToString())
                {
                    // The matching enum entry's name is used as a variable name, and that
                    // variable's Unit names the variable that holds the label.
                    VariableDefinition unitTag = _Device.GetVariableDefinition(item.Name);
                    if (unitTag == null)
                    {
                        _Log.Error("Not able to find the unit tag");
                        return;
                    }
                    if (!string.IsNullOrEmpty(unitTag.Unit))
                    {
                        VariableDefinition varDef = _Device.GetVariableDefinition(unitTag.Unit);

                        // when variable defintion for unit tag is not null
                        if (varDef != null)
                        {
                            // get the text for the unit
                            if (varDef.TypeOf == "FixedUnitVariable")
                            {
                                // Unit variables are commonly numeric labels. The device can provide the text of these labels in 
                                // the corresponding UOM_N string. To display the label text otherwise, we can use a read item
                                // command to get the label.
                                DataItem dataItem = GetOrCreateBindableDataItem(varDef.Name);

                                // NOTE: Some Variable Definitions don't have a "Text" value (their names already match their text)
                                // so check that dataItem.Text is not empty before we do a string lookup on that value.
                                if (dataItem == null || String.IsNullOrEmpty(dataItem.Text))
                                {
                                    // When the item or its text is missing, the unit variable name
                                    // is shown as the label.
                                    Value = varDef.Name; // If we can't get the special text, just use the standard name:
                                }
                                else
                                {
                                    Value = _ResourceProvider.GetString(dataItem.Text);
                                }
                                break;
                            }
                            else
                            {
                                // The callback runs later, so the unit text is shown only after
                                // the read completes. The break below returns first, so
                                // SetValue(string.Empty) is not reached on this path.
                                SOLRELIO.Delegates.DeviceReadCallback callback = null;
                                DataItem dataItem = GetOrCreateBindableDataItem(varDef.Name);
                                if (dataItem != null)
                                {
                                    ItemCollection items = new ItemCollection();
                                    items.Add(new Item(dataItem.Name));

                                    _Device.ReadAsync(new OperationContext { OperationMode = _Device.OperationMode }, items, callback = (SOLRELIO.Client.ReadResponse responseResponse) =>
                                    {
                                        // The single & evaluates both operands, but neither has a
                                        // side effect, so it acts like &&.
                                        if (_Device != null & responseResponse != null)
                                        {
                                            ItemValueResultCollection resultCollection = responseResponse.ResultCollection;
                                            if (dataItem != null && resultCollection != null &&
                                                resultCollection.Contains(dataItem.Name) &&
                                                resultCollection[dataItem.Name].Value != null)
                                            {
                                                // The read value is stored first so that the item's
                                                // Text reflects it before SetValue is called with
                                                // that text.
                                                dataItem.Value = resultCollection[dataItem.Name].Value;
                                                SetValue(dataItem.Text);
                                            }
                                        }
                                    }
                                    );

                                    // if found break
                                    break;
                                }
                            }
                            // When nothing found reset it to empty string.
                            SetValue(string.Empty);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Dispose the bindable PVUnit Data Item.
        /// </summary>
        /// <param name="disposing">true means dispose in managed code.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_BindableItemCollection != null)
                {
                    _BindableItemCollection.Dispose();
                    _BindableItemCollection = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
