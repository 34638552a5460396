/*
 * Holds the device's LDO_WL_STATUS item as an integer and reports the write lock as on only when
 * it equals 1. Read makes a single high-priority asynchronous request, parses the response,
 * signals initialization and, on client devices, subscribes to the device variable for later
 * updates. IsFeatureEnabled neither checks the device nor uses the name. It maps 1 to true and
 * every other cached number, including the initial 0, to false.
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
    /// Indicates whether the Write Lock is enabled.
    /// </summary>
    public class IsPhysicalWriteLockEnabled : FeatureBase
    {
        /// <summary>
        /// An int despite the boolean-style name. It is 0 until a parse succeeds and is overwritten
        /// by the read callback, the variable value and change events.
        /// </summary>
        int _IsWriteLockEnabled;

        public IsPhysicalWriteLockEnabled(string name, string value, IDeviceBase device, ILogger logger)
            : base(name, device, logger) { }

        /// <summary>
        /// service to read from device
        /// </summary>
        public override void Read()
        {
            if (_Device == null)
            {
                // No read and no initialized notification happen when there is no device.
                return;
            }

            SOLRELIO.Data.ItemCollection items = new SOLRELIO.Data.ItemCollection();
            items.Add(new Item("LDO_WL_STATUS"));

            _Device.ReadAsync(new OperationContext { Priority = Priorities.High }, items,
                new DeviceReadCallback((readResponse) =>
                {
                    // When the item is missing or null, the feature is still marked initialized,
                    // but the cached status is kept and no subscription is made.
                    if (readResponse == null || readResponse.ResultCollection == null ||
                        !readResponse.ResultCollection.Contains("LDO_WL_STATUS") || readResponse.ResultCollection["LDO_WL_STATUS"].Value == null)
                    {
                        _IsInitialized = true;
                        base.OnFeatureInitialized(_Name);
                        return;
                    }
                    // TryParse stores 0 on failure, so an unparsable status turns the lock off.
                    bool _parse = Int32.TryParse(readResponse.ResultCollection["LDO_WL_STATUS"].Value.ToString(),
                                                                out _IsWriteLockEnabled);
                    if (!_parse)
                    {
                        _Log.Error("IsPhysicalWriteLockEnabled::InitializeFeature:Failed to parse the  Write Lock Enabled response value",
                            LogType.ConsoleFile);
                    }
                    // Listeners are notified before the subscription exists, and the cache already
                    // holds the parsed status.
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

            // The device variable for LDO_WL_STATUS supplies both the current value parsed below
            // and the ValueChanged events.
            IVariable WriteLockContainer = ((IClientDevice)_Device).GetOrCreateVariable("LDO_WL_STATUS");

            if (WriteLockContainer != null)
            {
                if (WriteLockContainer.Value != null)
                {
                    bool _parse = Int32.TryParse(WriteLockContainer.Value.ToString(), out _IsWriteLockEnabled);
                    if (!_parse)
                    {
                        _Log.Error("IsPhysicalWriteLockEnabled::InitializeFeature:Failed to parse the Write Lock Enabled response value",
                            LogType.ConsoleFile);
                    }
                }
                WriteLockContainer.ValueChanged += new ValueChangedDelegate(WriteLockContainer_ValueChanged);
            }
        }

        void WriteLockContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                // Each change replaces the cache, and non-integer text resets it to 0, which reads
                // as unlocked.
                bool _parse = Int32.TryParse(args.Value.ToString(), out _IsWriteLockEnabled);
                if (!_parse)
                {
                    _Log.Error("IsPhysicalWriteLockEnabled::InitializeFeature:Failed to parse the Write Lock Enabled response value",
                        LogType.ConsoleFile);
                }
            }
        }

        public override bool IsFeatureEnabled(string name)
        {
            // 0 and 1 are handled explicitly. Any other number, for example 2, falls through to
            // false, so only 1 counts as locked.
            if (_IsWriteLockEnabled == 0)
            {
                return false;
            }
            else if (_IsWriteLockEnabled == 1)
            {
                return true;
            }
            return false;
        }
    }
}
