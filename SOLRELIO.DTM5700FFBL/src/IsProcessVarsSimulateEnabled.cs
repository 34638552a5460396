/*
 * Keeps an integer copy of the device's PROC_VAR_SIMULATION item and reports simulation as on when
 * it equals 1. Read performs one asynchronous high-priority read and stores the parsed result. It
 * then raises the initialized notification and, for client devices, subscribes to the device
 * variable so changes flow into the copy. IsFeatureEnabled answers from the cached value only and
 * ignores the requested name.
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
    /// Indicates whether process variable simulation is enabled.
    /// </summary>
    public class IsProcessVarsSimulateEnabled : FeatureBase
    {
        /// <summary>
        /// 0 until a successful parse; every later parse, successful or not, overwrites it.
        /// </summary>
        int processVarsSimulate;

        public IsProcessVarsSimulateEnabled(string name, string value, IDeviceBase device, ILogger logger)
            : base(name, device, logger) { }

        /// <summary>
        /// service to read from device
        /// </summary>
        public override void Read()
        {
            if (_Device == null)
            {
                // A null device means no read and no initialized notification for this feature.
                return;
            }

            SOLRELIO.Data.ItemCollection items = new SOLRELIO.Data.ItemCollection();
            items.Add(new Item("PROC_VAR_SIMULATION"));

            _Device.ReadAsync(new OperationContext { Priority = Priorities.High }, items,
                new DeviceReadCallback((readResponse) =>
                {
                    // A null response, missing item or null value still completes initialization,
                    // leaving the cached value unchanged and the variable unsubscribed.
                    if (readResponse == null || readResponse.ResultCollection == null ||
                        !readResponse.ResultCollection.Contains("PROC_VAR_SIMULATION") || readResponse.ResultCollection["PROC_VAR_SIMULATION"].Value == null)
                    {
                        _IsInitialized = true;
                        base.OnFeatureInitialized(_Name);
                        return;
                    }
                    // If the text is not an integer, TryParse sets processVarsSimulate to 0 and
                    // the error is logged.
                    bool _parse = Int32.TryParse(readResponse.ResultCollection["PROC_VAR_SIMULATION"].Value.ToString(),
                                                                out processVarsSimulate);
                    if (!_parse)
                    {
                        _Log.Error("IsProcessVarsSimulateEnabled :: InitializeFeature : Failed to parse the PROC_VAR_SIMULATION response value",
                            LogType.ConsoleFile);
                    }
                    // OnFeatureInitialized fires before the subscription, after the cache has been
                    // updated from this response.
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

            // GetOrCreateVariable yields the device variable whose current value and change events
            // keep the cache current.
            IVariable processVarsSimulateContainer = ((IClientDevice)_Device).GetOrCreateVariable("PROC_VAR_SIMULATION");

            if (processVarsSimulateContainer != null)
            {
                if (processVarsSimulateContainer.Value != null)
                {
                    // A non-null current value replaces the one read above, and a failed parse
                    // sets it to 0.
                    bool _parse = Int32.TryParse(processVarsSimulateContainer.Value.ToString(), out processVarsSimulate);
                    if (!_parse)
                    {
                        _Log.Error("IsProcessVarsSimulateEnabled :: InitializeFeature : Failed to parse the PROC_VAR_SIMULATION response value",
                            LogType.ConsoleFile);
                    }
                }
                processVarsSimulateContainer.ValueChanged += new ValueChangedDelegate(processVarsSimulateContainer_ValueChanged);
            }
        }

        void processVarsSimulateContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                // Change events update the cache in place; a null value leaves it as it was.
                bool _parse = Int32.TryParse(args.Value.ToString(), out processVarsSimulate);
                if (!_parse)
                {
                    _Log.Error("IsProcessVarsSimulateEnabled :: InitializeFeature : Failed to parse the PROC_VAR_SIMULATION response value",
                        LogType.ConsoleFile);
                }
            }
        }

        public override bool IsFeatureEnabled(string name)
        {
            // Without a device the answer is false even when a value was cached.
            if (_Device == null)
            {
                return false;
            }

            // The name is ignored: a cached 1 gives true, and 0 or any other number gives false.
            if (processVarsSimulate == 1)
            {
                return true;
            }
            return false;
        }
    }
}
