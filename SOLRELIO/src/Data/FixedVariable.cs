/*
 * A variable subtype that only passes its name and device to the base.
 */
using SOLRELIO.Device;

namespace SOLRELIO.Data
{
    public class FixedVariable : Variable
    {
        public FixedVariable(string name, IClientDevice device)
            : base(name, device)
        {
        }
    }
}
