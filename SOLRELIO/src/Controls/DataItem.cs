using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.Formatters;
using SOLRELIO.Localization;
using SOLRELIO.Util;
using SOLRELIO.Validators;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// A device variable as a widget shows and edits it: the value last read from the device, the
    /// value the user entered (hot until written) and its text through the variable's formatter.
    /// A plain class, so that pages and mediators run without WPF.
    /// </summary>
    public class DataItem : SOLRELIOBase
    {
        protected IClientDevice _Device;
        protected IResourceProvider _ResourceProvider;
        protected object _UserValue;
        protected string _Text = string.Empty;
        private FormatterBase _Formatter;
        private Validator _Validator;
        private string _Label;
        private bool _IsHot;
        private bool _Enabled = true;
        private string _ValidationError;

        public DataItem(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(logger)
        {
            Definition = dataItemDefinition;
            _Device = device;
            _ResourceProvider = stringProvider;
            _Label = dataItemDefinition.Label;
            FormatterDefinition formatter = device == null || device.FDADeviceConfiguration == null || string.IsNullOrEmpty(dataItemDefinition.Formatter)
                ? null : device.FDADeviceConfiguration.GetFormatterDefinition(dataItemDefinition.Formatter);
            Type type = formatter == null ? null : device.FDADeviceConfiguration.TypeLoader.LoadType(formatter.Type);
            if (type != null)
            {
                _Formatter = (FormatterBase)Activator.CreateInstance(type, device, formatter, logger);
                _Formatter.InitializeFormatter();
            }
            ValidatorDefinition validator = device == null || device.FDADeviceConfiguration == null || string.IsNullOrEmpty(dataItemDefinition.Validator)
                ? null : device.FDADeviceConfiguration.GetValidatorDefinition(dataItemDefinition.Validator);
            type = validator == null ? null : device.FDADeviceConfiguration.TypeLoader.LoadType(validator.Type);
            if (type != null)
            {
                _Validator = (Validator)Activator.CreateInstance(type, device, logger);
                _Validator.Definition = validator;
                _Validator.InitializeValidator();
            }
        }

        /// <summary>The type each FF data type is packed from (FFParameter.Pack); the text types take any entry.</summary>
        private static readonly Dictionary<string, Type> PackedTypes = new Dictionary<string, Type>
        {
            { "Bool", typeof(bool) }, { "Byte", typeof(byte) }, { "Int8", typeof(sbyte) }, { "Int16", typeof(short) }, { "UInt16", typeof(ushort) },
            { "Int24", typeof(int) }, { "Int32", typeof(int) }, { "UInt24", typeof(uint) }, { "UInt32", typeof(uint) }, { "Float", typeof(float) },
            { "Date", typeof(DateTime) }, { "Time", typeof(DateTime) }
        };

        public string Name { get { return Definition.Name; } }
        public VariableDefinition Definition { get; private set; }

        /// <summary>The value shown: the user's entry, else the device's. An entry the variable cannot take sets ValidationError.</summary>
        public object Value
        {
            get { return _UserValue; }
            set
            {
                SetValue(value);
                ValidationError = Accepts(_UserValue) ? null : _ResourceProvider == null ? "res_InvalidValue" : _ResourceProvider.GetString("res_InvalidValue");
                IsHot = !Equals(value, DeviceValue);
            }
        }

        public object UserValue { get { return _UserValue; } }
        public object DeviceValue { get; private set; }

        public string Text
        {
            get
            {
                GetFormatedText();
                return _Text;
            }
        }

        public string Label { get { return _ResourceProvider == null ? _Label : _ResourceProvider.GetString(_Label); } }

        /// <summary>A value the user entered and that is not yet written.</summary>
        public bool IsHot
        {
            get { return _IsHot; }
            set { _IsHot = value; OnPropertyChanged("IsHot"); }
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; OnPropertyChanged("Enabled"); }
        }

        public string ValidationError
        {
            get { return _ValidationError; }
            set { _ValidationError = value; OnPropertyChanged("ValidationError"); }
        }

        public void SetLabel(string label)
        {
            _Label = label;
            OnPropertyChanged("Label");
        }

        /// <summary>Takes a value read from the device; it replaces the shown value.</summary>
        public void SetDeviceValue(object value)
        {
            DeviceValue = value;
            SetValue(value);
            ValidationError = null;
            IsHot = false;
        }

        /// <summary>Takes a read result; its value replaces the shown value.</summary>
        public void SetDeviceValue(ItemValue result)
        {
            SetDeviceValue(result.Value);
        }

        /// <summary>Whether an entry converts to its variable's data type as the device packs it, and its validator, if any, takes it.</summary>
        private bool Accepts(object value)
        {
            Type type;
            try
            {
                if (value != null && Definition.DataType != null && PackedTypes.TryGetValue(Definition.DataType, out type))
                {
                    Convert.ChangeType(value.ToString(), type);
                }
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
            return value == null || _Validator == null || _Validator.isValid(value);
        }

        public virtual void SetValue(object value)
        {
            _UserValue = value;
            OnPropertyChanged("Value");
            OnPropertyChanged("Text");
        }

        /// <summary>Sets _Text from the value, through the variable's formatter when it has one.</summary>
        public virtual void GetFormatedText()
        {
            _Text = _Formatter != null && _UserValue != null
                ? _Formatter.Format(_UserValue, Definition.FormatString)
                : _UserValue == null ? string.Empty : _UserValue.ToString();
        }

        /// <summary>Follows a new device value of the item whose unit this one is (the widget controller calls it); nothing here.</summary>
        public virtual void UpdateRelatedItem(ItemValueResult itemValueResult)
        {
        }
    }

    /// <summary>A data item whose value is one of the items of its variable's enumeration.</summary>
    public class EnumDataItem : DataItem
    {
        private EnumItem _CurrentEnumDataValue;

        public EnumDataItem(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            Enumeration = new List<EnumItem>();
            if (!string.IsNullOrEmpty(dataItemDefinition.Enum) && device != null)
            {
                AttachEnumeration(device.GetEnumeration(dataItemDefinition.Enum));
            }
        }

        public List<EnumItem> Enumeration { get; private set; }

        public EnumItem CurrentEnumDataValue
        {
            get { return _CurrentEnumDataValue; }
            set { _CurrentEnumDataValue = value; OnPropertyChanged("CurrentEnumDataValue"); }
        }

        /// <summary>Takes the items of this enumeration as the choices, their text from the resources.</summary>
        public void AttachEnumeration(EnumerationDefinition enumeration)
        {
            Enumeration = enumeration == null ? new List<EnumItem>() : enumeration.Children.OfType<EnumItemDefinition>()
                .Select(item => new EnumItem(item.Name, item.Value, _ResourceProvider == null ? item.Text : _ResourceProvider.GetString(item.Text))).ToList();
            OnPropertyChanged("Enumeration");
        }

        public override void SetValue(object value)
        {
            CurrentEnumDataValue = value as EnumItem ?? Enumeration.FirstOrDefault(item => value != null && item.Value.ToString() == value.ToString());
            base.SetValue(value);
        }

        /// <summary>The text of the current item, else the value itself.</summary>
        public override void GetFormatedText()
        {
            if (CurrentEnumDataValue != null)
            {
                _Text = CurrentEnumDataValue.Text;
                return;
            }
            base.GetFormatedText();
        }
    }

    /// <summary>Data items by name.</summary>
    public class DataItemCollection : List<DataItem>, IDisposable
    {
        /// <summary>The first item of this name, or null.</summary>
        public DataItem this[string name]
        {
            get { return Find(item => item != null && item.Name == name); }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        public void Dispose()
        {
            foreach (DataItem item in this.Where(item => item != null))
            {
                item.Dispose();
            }
            Clear();
        }
    }
}
