using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Feature;
using SOLRELIO.UI;
using SOLRELIO.Localization;
using SOLRELIO.Util;

namespace SOLRELIO.Device
{
    /// <summary>
    /// A device that items are read from.
    /// </summary>
    public interface IDeviceBase
    {
        OperationMode OperationMode { get; }

        /// <summary>The device configuration of the package.</summary>
        DeviceConfiguration FDADeviceConfiguration { get; }

        /// <summary>The resource strings of the package.</summary>
        IResourceProvider ResourceProvider { get; }

        /// <summary>
        /// Reads the items and calls back with the response; the returned result's wait handle is
        /// set once the callback has run.
        /// </summary>
        IAsyncResult ReadAsync(OperationContext context, ItemCollection items, DeviceReadCallback callback);

        /// <summary>Asks the feature that answers this name; false when none does.</summary>
        bool IsFeatureEnabled(string name);

        /// <summary>The variable definition of this name in the device configuration, or null.</summary>
        VariableDefinition GetVariableDefinition(string name);
    }

    /// <summary>
    /// The device as the user interface side sees it, with its configured enumerations.
    /// </summary>
    public interface IClientDevice : IDeviceBase
    {
        ILogger Logger { get; }
        IDPIPackage Package { get; }
        Client.UIConfiguration UIConfiguration { get; }
        FeatureManager FeatureManager { get; }

        /// <summary>Creates the controls and widgets of the UI configuration.</summary>
        ControlFactory ControlFactory { get; }

        /// <summary>The enumeration of this name in the device configuration, or null.</summary>
        EnumerationDefinition GetEnumeration(string name);

        /// <summary>The device's variable of this name, created on first use.</summary>
        IVariable GetOrCreateVariable(string name);

        /// <summary>A new data item for the variable of this name, of the class its definition names.</summary>
        Controls.DataItem CreateBindableDataItem(string name);

        IAsyncResult WriteAsync(OperationContext context, ItemValueCollection items, DeviceWriteCallback callback);

        bool IsFeatureSetMatch(string includeIf);

        /// <summary>The status code of the last read from the device (0: good).</summary>
        int DeviceCommunicationStatus { get; }

        void AddSubscription(IDeviceDataSubscription subscription);
        void RemoveSubscription(IDeviceDataSubscription subscription);
        IDeviceDataSubscription GetSubscription(string name);

        MessageBoxResult ShowUserDialog(string msgContent, string title, MessageButtons msgBoxBtn, MessageType msgType, MessageDefault defaultBtn, bool localizedString = false);
        void LaunchPopup(string popupName);
        void LaunchMethod(string methodName);
    }
}
