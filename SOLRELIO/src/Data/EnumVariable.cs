/*
 * A variable that, after base initialization, asks its device for the enumeration its definition
 * names, if any.
 */
using SOLRELIO.Device;

namespace SOLRELIO.Data
{
    public class EnumVariable : Variable
    {
        public EnumVariable(string name, IClientDevice device) : base(name, device) { }

        public override void Initialize()
        {
            base.Initialize();

            // With no enum name, Enumeration is left as base initialization set it.
            if (string.IsNullOrEmpty(Definition.Enum))
            {
                return;
            }

            Enumeration = Device.GetEnumeration(Definition.Enum);
        }
    }
}
