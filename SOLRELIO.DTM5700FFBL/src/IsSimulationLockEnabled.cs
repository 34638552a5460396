/*
 * Tracks the device's BCK_SimulationActive item as a boolean and returns it directly as the
 * feature state. Read fetches the item asynchronously at high priority, parses it with
 * Boolean.TryParse and signals initialization. For client devices it then subscribes to the device
 * variable so that later changes overwrite the flag. Because the class is internal, only code in
 * this assembly can create it.
 */
using System;
using System.Linq;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Feature;
using SOLRELIO.Util;
using System.Windows;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Indicates whether simulation is active.
    /// </summary>
    internal class IsSimulationLockEnabled : FeatureBase
    {
        /// <summary>
        /// Defaults to false and changes only through the three parse sites below.
        /// </summary>
        bool _IsSimulationLockEnabled;

        public IsSimulationLockEnabled(string name, string value, IDeviceBase device, ILogger logger)
            : base(name, device, logger) { }

        /// <summary>
        /// service to read from device
        /// </summary>
        public override void Read()
        {
            if (_Device == null)
            {
                // With no device the flag stays false and no initialized notification is raised.
                return;
            }

            SOLRELIO.Data.ItemCollection items = new SOLRELIO.Data.ItemCollection();
            items.Add(new Item("BCK_SimulationActive"));

            _Device.ReadAsync(new OperationContext { Priority = Priorities.High }, items,
                new DeviceReadCallback((readResponse) =>
                {
                    // Absent or null data completes initialization but leaves the flag unchanged
                    // and skips the subscription.
                    if (readResponse == null || readResponse.ResultCollection == null ||
                        !readResponse.ResultCollection.Contains("BCK_SimulationActive") || readResponse.ResultCollection["BCK_SimulationActive"].Value == null)
                    {
                        _IsInitialized = true;
                        base.OnFeatureInitialized(_Name);
                        return;
                    }
                    // Boolean.TryParse accepts only "True" or "False", ignoring case and
                    // surrounding whitespace. Text such as "1" fails and sets the flag to false.
                    bool _parse = Boolean.TryParse(readResponse.ResultCollection["BCK_SimulationActive"].Value.ToString(),
                                                                out _IsSimulationLockEnabled);
                    if (!_parse)
                    {
                        _Log.Error("IsSimulationLockEnabled::InitializeFeature:Failed to parse the Simulation response value",
                            LogType.ConsoleFile);
                    }
                    // The notification fires after the flag is set from this response and before
                    // the variable is bound.
                    _IsInitialized = true;
                    base.OnFeatureInitialized(_Name);
                    //subscribe to value changed event
                    if (_Device is IClientDevice)
                    {
                        InitializeFeatureVariables();
                    }
                }));
        }

        private void InitializeFeatureVariables()
        {
            if (_Device == null)
            {
                return;
            }

            IVariable SimulationContainer = ((IClientDevice)_Device).GetOrCreateVariable("BCK_SimulationActive");

            if (SimulationContainer != null)
            {
                if (SimulationContainer.Value != null)
                {
                    // A non-null current value is parsed again and replaces the result of the
                    // read.
                    bool _parse = Boolean.TryParse(SimulationContainer.Value.ToString(), out _IsSimulationLockEnabled);
                    if (!_parse)
                    {
                        _Log.Error("IsSimulationLockEnabled::InitializeFeature:Failed to parse the Simulation response value",
                            LogType.ConsoleFile);
                    }
                }
                SimulationContainer.ValueChanged += new ValueChangedDelegate(SimulationContainer_ValueChanged);
            }
        }

        void SimulationContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                // Each non-null change reparses the flag, so any text other than true or false
                // turns it off.
                bool _parse = Boolean.TryParse(args.Value.ToString(), out _IsSimulationLockEnabled);
                if (!_parse)
                {
                    _Log.Error("IsSimulationLockEnabled::InitializeFeature:Failed to parse the Simulation response value",
                        LogType.ConsoleFile);
                }
            }
        }

        public override bool IsFeatureEnabled(string name)
        {
            // The name is ignored, and the cached flag is returned without checking whether a
            // device exists.
            return _IsSimulationLockEnabled;
        }
    }
}
