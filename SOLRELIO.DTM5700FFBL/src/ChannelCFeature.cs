/*
 * Caches the device's CH_SEL_C value as an integer and maps it to two named output checks. Read
 * requests the item asynchronously at high priority, stores the parsed result and signals
 * initialization. On client devices it then subscribes to the device variable so that each later
 * change overwrites the cache. IsFeatureEnabled never touches the device; it only compares the
 * cached number, which is 0 until a value is parsed.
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

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Indicates Channel C Selection.
    /// </summary>
    public class ChannelCFeature : FeatureBase
    {
        /// <summary>
        /// Written from three places: the read callback, the variable's current value and the
        /// ValueChanged handler. The last successful or failed parse wins, and a failed parse
        /// leaves 0.
        /// </summary>
        int channelCValue;

        public ChannelCFeature(string name, string value, IDeviceBase device, ILogger logger)
            : base(name, device, logger) { }

        /// <summary>
        /// service to read from device
        /// </summary>
        public override void Read()
        {
            if (_Device == null)
            {
                // Returning here skips OnFeatureInitialized, so anything waiting on this feature's
                // initialization is not notified.
                return;
            }

            SOLRELIO.Data.ItemCollection items = new SOLRELIO.Data.ItemCollection();
            items.Add(new Item("CH_SEL_C"));

            _Device.ReadAsync(new OperationContext { Priority = Priorities.High }, items,
                new DeviceReadCallback((readResponse) =>
                {
                    // The feature still counts as initialized when the item is absent or null. In
                    // that case the cache keeps its value and no subscription is made.
                    if (readResponse == null || readResponse.ResultCollection == null ||
                        !readResponse.ResultCollection.Contains("CH_SEL_C") || readResponse.ResultCollection["CH_SEL_C"].Value == null)
                    {
                        _IsInitialized = true;
                        base.OnFeatureInitialized(_Name);
                        return;
                    }
                    // A failed TryParse writes 0 into channelCValue, which makes both output
                    // checks false.
                    bool _parse = Int32.TryParse(readResponse.ResultCollection["CH_SEL_C"].Value.ToString(), out channelCValue);
                    if (!_parse)
                    {
                        _Log.Error("ChannelCFeature :: InitializeFeature : Failed to parse the CH_SEL_C response value",
                            LogType.ConsoleFile);
                    }
                    // The initialized signal comes before the subscription, and the cache already
                    // holds this response's value at that point.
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

            // GetOrCreateVariable returns the device variable for this item name, and its current
            // value, when present, overrides the read result.
            IVariable channelCContainer = ((IClientDevice)_Device).GetOrCreateVariable("CH_SEL_C");

            if (channelCContainer != null)
            {
                if (channelCContainer.Value != null)
                {
                    bool _parse = Int32.TryParse(channelCContainer.Value.ToString(), out channelCValue);
                    if (!_parse)
                    {
                        _Log.Error("ChannelCFeature :: InitializeFeature : Failed to parse the CH_SEL_C response value",
                            LogType.ConsoleFile);
                    }
                }
                // Subscribing here keeps the cache in step with the device after initialization.
                channelCContainer.ValueChanged += new ValueChangedDelegate(channelCContainer_ValueChanged);
            }
        }

        void channelCContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                // Only non-null values are parsed; text that is not an integer resets the cache to
                // 0.
                bool _parse = Int32.TryParse(args.Value.ToString(), out channelCValue);
                if (!_parse)
                {
                    _Log.Error("ChannelCEnabled::InitializeFeature:Failed to parse the APM response value",
                        LogType.ConsoleFile);
                }
            }
        }

        public override bool IsFeatureEnabled(string name)
        {

            bool _retVal = false;
            // Without a device every name answers false, even if a value was cached earlier.
            if (_Device == null)
            {
                return false;
            }
            // Only these two names are recognised; any other name falls through with _retVal still
            // false. For example, a cached 1 makes IsChannelCFrequencyOutput true and
            // IsChannelCDiscreteOutput false. A cached 11 gives the reverse, and 0 makes both
            // false.
            switch (name)
            {

                case "IsChannelCFrequencyOutput":
                    if (channelCValue == 1)
                    {
                        _retVal = true;
                    }
                    else
                    {
                        _retVal = false;
                    }
                    
                    break;
                case "IsChannelCDiscreteOutput":
                    if (channelCValue == 11)
                    {
                        _retVal = true;
                    }
                    else
                    {
                        _retVal = false;
                    }
                   
                    break;
            }
            return _retVal;

        }
    }
}
