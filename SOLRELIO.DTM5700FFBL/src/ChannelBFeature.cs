/*
 * Caches the device's CH_SEL_B value as an integer and answers whether a named feature applies to
 * it. Read issues one high-priority asynchronous read, parses the response into the cached field
 * and signals that the feature is initialized. For client devices it then binds to the device
 * variable, so later changes keep the field current without new reads. IsFeatureEnabled only
 * consults the cached field, so it reports false until a value of 3 has arrived.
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
    /// Indicates Channel B Selection.
    /// </summary>
    public class ChannelBFeature : FeatureBase
    {
        /// <summary>
        /// Stays 0 until a parse succeeds. It is rewritten by the read callback, by the variable's
        /// current value and by every change event.
        /// </summary>
        int channelBValue;

        public ChannelBFeature(string name, string value, IDeviceBase device, ILogger logger)
            : base(name, device, logger) { }

        /// <summary>
        /// service to read from device
        /// </summary>
        public override void Read()
        {
            // With no device nothing is read, and OnFeatureInitialized is never raised for this
            // feature.
            if (_Device == null)
            {
                return;
            }

            SOLRELIO.Data.ItemCollection items = new SOLRELIO.Data.ItemCollection();
            items.Add(new Item("CH_SEL_B"));

            _Device.ReadAsync(new OperationContext { Priority = Priorities.High }, items,
                new DeviceReadCallback((readResponse) =>
                {
                    // A missing response, missing item or null value still marks the feature
                    // initialized so that waiters are released. The field keeps its previous value
                    // and no change subscription is made.
                    if (readResponse == null || readResponse.ResultCollection == null ||
                        !readResponse.ResultCollection.Contains("CH_SEL_B") || readResponse.ResultCollection["CH_SEL_B"].Value == null)
                    {
                        _IsInitialized = true;
                        base.OnFeatureInitialized(_Name);
                        return;
                    }
                    // When TryParse fails it sets the out field to 0, so an unparsable response
                    // clears any earlier value.
                    bool _parse = Int32.TryParse(readResponse.ResultCollection["CH_SEL_B"].Value.ToString(),
                                                                out channelBValue);
                    if (!_parse)
                    {
                        _Log.Error("ChannelBFeature :: InitializeFeature : Failed to parse the Channel B response value",
                            LogType.ConsoleFile);
                    }
                    // Initialization is signalled before subscribing, so listeners reacting to it
                    // already see the value parsed from this response.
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

            // When the variable already holds a value, it is parsed again and replaces the one
            // taken from the read response.
            IVariable channelBContainer = ((IClientDevice)_Device).GetOrCreateVariable("CH_SEL_B");

            if (channelBContainer != null)
            {
                if (channelBContainer.Value != null)
                {
                    bool _parse = Int32.TryParse(channelBContainer.Value.ToString(), out channelBValue);
                    if (!_parse)
                    {
                        _Log.Error("ChannelBFeature :: InitializeFeature : Failed to parse the Channel B response value",
                            LogType.ConsoleFile);
                    }
                }
                channelBContainer.ValueChanged += new ValueChangedDelegate(channelBContainer_ValueChanged);
            }
        }

        void channelBContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // Null arguments or a null value leave the cache untouched, while an unparsable value
            // resets it to 0.
            if (args != null && args.Value != null)
            {
                bool _parse = Int32.TryParse(args.Value.ToString(), out channelBValue);
                if (!_parse)
                {
                    _Log.Error("ChannelBFeature :: InitializeFeature : Failed to parse the Channel B response value",
                        LogType.ConsoleFile);
                }
            }
        }

        public override bool IsFeatureEnabled(string name)
        {

            // This is the only name recognised. A cached 3 with name IsChannelBmAOutput gives
            // true, but 1, or any other name, gives false.
            if (name == "IsChannelBmAOutput")
            {
                if (channelBValue == 3)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
