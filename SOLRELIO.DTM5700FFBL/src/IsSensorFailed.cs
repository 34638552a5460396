/*
 * Keeps an integer copy of the device's tb_xd_error item and reports true only when it equals 21.
 * Read requests the item once at high priority, parses it into the field in the callback and
 * signals initialization. For client devices it then subscribes to the device variable so each
 * change replaces the copy. IsFeatureEnabled does not check the device or use the name; it
 * compares the cached number alone.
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
    /// Indicates whether the device is in sensor failed mode.
    /// </summary>
    public class IsSensorFailed : FeatureBase
    {
        /// <summary>
        /// Starts at 0 and is rewritten by the read callback, by the variable's current value and
        /// by every change event.
        /// </summary>
        int _IsSensorFailed;

        public IsSensorFailed(string name, string value, IDeviceBase device, ILogger logger)
            : base(name, device, logger) { }

        /// <summary>
        /// service to read from device
        /// </summary>
        public override void Read()
        {
            if (_Device == null)
            {
                // Read stops here without raising OnFeatureInitialized when no device is attached.
                return;
            }

            SOLRELIO.Data.ItemCollection items = new SOLRELIO.Data.ItemCollection();
            items.Add(new Item("tb_xd_error"));

            _Device.ReadAsync(new OperationContext { Priority = Priorities.High }, items,
                new DeviceReadCallback((readResponse) =>
                {
                    // Missing or null data still marks the feature initialized, but the cached
                    // code stays as it was and no subscription follows.
                    if (readResponse == null || readResponse.ResultCollection == null ||
                        !readResponse.ResultCollection.Contains("tb_xd_error") || readResponse.ResultCollection["tb_xd_error"].Value == null)
                    {
                        _IsInitialized = true;
                        base.OnFeatureInitialized(_Name);
                        return;
                    }
                    // A failed parse stores 0, which compares unequal to 21 and so reads as not
                    // failed.
                    bool _parse = Int32.TryParse(readResponse.ResultCollection["tb_xd_error"].Value.ToString(),
                                                                out _IsSensorFailed);
                    if (!_parse)
                    {
                        _Log.Error("IsSensorFailed::InitializeFeature:Failed to parse the  Write Lock Enabled response value",
                            LogType.ConsoleFile);
                    }
                    // Initialization is announced before binding to the variable, using the code
                    // parsed from this response.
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

            IVariable XDErrorContainer = ((IClientDevice)_Device).GetOrCreateVariable("tb_xd_error");

            if (XDErrorContainer != null)
            {
                if (XDErrorContainer.Value != null)
                {
                    // When the variable has a value, it is parsed again and overrides the read
                    // result.
                    bool _parse = Int32.TryParse(XDErrorContainer.Value.ToString(), out _IsSensorFailed);
                    if (!_parse)
                    {
                        _Log.Error("IsSensorFailed::InitializeFeature:Failed to parse the Write Lock Enabled response value",
                            LogType.ConsoleFile);
                    }
                }
                XDErrorContainer.ValueChanged += new ValueChangedDelegate(XDErrorContainer_ValueChanged);
            }
        }

        void XDErrorContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                // Each non-null change replaces the cache, and unparsable text resets it to 0.
                bool _parse = Int32.TryParse(args.Value.ToString(), out _IsSensorFailed);
                if (!_parse)
                {
                    _Log.Error("IsSensorFailed::InitializeFeature:Failed to parse the Write Lock Enabled response value",
                        LogType.ConsoleFile);
                }
            }
        }

        public override bool IsFeatureEnabled(string name)
        {
            // Only the exact code 21 yields true; 0, 20, 22 or any other number yields false.
            if (_IsSensorFailed == 21)
            {
                return true;
            }
            return false;

        }
    }
}
