using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.DTM
{
    public delegate void PrintItemReadDelegate(StatusCode status);

    /// <summary>
    /// One device variable on a printout: its value and unit text, read through the business
    /// object's online device.
    /// </summary>
    public abstract class PrintItem
    {
        protected DeviceDTMBase _Dtm;
        protected ServerDevice _Device;
        protected VariableDefinition _VariableDefinition;
        protected ILogger _Log;
        protected string _Unit;
        protected StatusCode _Status;

        protected PrintItem(string name, DeviceDTMBase dtm, ILogger logger)
        {
            Name = name;
            _Dtm = dtm;
            _Log = logger;
            _Device = dtm == null ? null : dtm.OnlineDevice;
            _VariableDefinition = _Device == null ? null : _Device.GetVariableDefinition(name);
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
        public string Unit { get { return _Unit; } }

        /// <summary>Reads the value and unit and calls back with the read's status.</summary>
        public abstract void Read(PrintItemReadDelegate callback);

        protected void SetValue(string value)
        {
            Value = value;
        }

        /// <summary>The variable, its unit variable and that unit's special unit text.</summary>
        protected ItemCollection GetItemsToRead()
        {
            var items = new ItemCollection();
            items.Add(new Item(Name));
            if (_VariableDefinition != null && !string.IsNullOrEmpty(_VariableDefinition.Unit))
            {
                items.Add(new Item(_VariableDefinition.Unit));
                VariableDefinition unit = _Device.GetVariableDefinition(_VariableDefinition.Unit);
                if (unit != null && !string.IsNullOrEmpty(unit.SpecialUnit))
                {
                    items.Add(new Item(unit.SpecialUnit));
                }
            }
            return items;
        }
    }
}
