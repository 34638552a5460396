using SOLRELIO.Common;
using System;
using SOLRELIO.Delegates;
using SOLRELIO.Device;

namespace SOLRELIO.Data
{
    public interface IVariable
    {
        string Name { get; }
        object Value { get; set; }
        VariableDefinition Definition { get; }
        void Initialize();

        /// <summary>Raised when a new value differs from the last one.</summary>
        event ValueChangedDelegate ValueChanged;
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public object Value { get; private set; }
    }

    /// <summary>
    /// A device variable on the client side: its definition from the device configuration and
    /// its last known value.
    /// </summary>
    public class Variable : IVariable
    {
        public Variable(string name, IClientDevice device)
        {
            Name = name;
            Device = device;
        }

        public string Name { get; private set; }
        public IClientDevice Device { get; private set; }
        public VariableDefinition Definition { get; protected set; }

        /// <summary>The allowed values, for variables with an enumeration.</summary>
        public EnumerationDefinition Enumeration { get; protected set; }

        private object _Value;

        public object Value
        {
            get { return _Value; }
            set
            {
                if (Equals(_Value, value))
                {
                    return;
                }
                _Value = value;
                ValueChangedDelegate handler = ValueChanged;
                if (handler != null)
                {
                    handler(this, new ValueChangedEventArgs(Name, value));
                }
            }
        }

        public event ValueChangedDelegate ValueChanged;

        /// <summary>Looks up the definition of this variable in the device configuration.</summary>
        public virtual void Initialize()
        {
            Definition = Device.GetVariableDefinition(Name);
        }
    }
}
