/*
 * An EnumVariable subtype that keeps the inherited enumeration lookup and adds nothing else.
 */
using SOLRELIO.Device;

namespace SOLRELIO.Data
{
    public class UnitVariable : EnumVariable
    {
        public UnitVariable(string name, IClientDevice device) : base(name, device) { }
    }
}
