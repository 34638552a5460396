using System;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Delegates;

namespace SOLRELIO.Device
{
    /// <summary>
    /// A device that items are read from.
    /// </summary>
    public interface IDeviceBase
    {
        OperationMode OperationMode { get; }

        /// <summary>
        /// Reads the items and calls back with the response; the returned result's wait handle is
        /// set once the callback has run.
        /// </summary>
        IAsyncResult ReadAsync(OperationContext context, ItemCollection items, DeviceReadCallback callback);
    }

    /// <summary>
    /// The device as the user interface side sees it, with its configured enumerations.
    /// </summary>
    public interface IClientDevice : IDeviceBase
    {
        /// <summary>The enumeration of this name in the device configuration, or null.</summary>
        EnumerationDefinition GetEnumeration(string name);

        /// <summary>The variable definition of this name in the device configuration, or null.</summary>
        VariableDefinition GetVariableDefinition(string name);

        /// <summary>The device's variable of this name, created on first use.</summary>
        IVariable GetOrCreateVariable(string name);
    }
}
