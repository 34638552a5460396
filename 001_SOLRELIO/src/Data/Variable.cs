using SOLRELIO.Common;
using SOLRELIO.Device;

namespace SOLRELIO.Data
{
    public interface IVariable
    {
        string Name { get; }
        object Value { get; set; }
        VariableDefinition Definition { get; }
        void Initialize();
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

        public object Value { get; set; }

        /// <summary>Looks up the definition of this variable in the device configuration.</summary>
        public virtual void Initialize()
        {
            Definition = Device.GetVariableDefinition(Name);
        }
    }
}
