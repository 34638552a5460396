/*
 * Keeps an integer copy of the device's CM_CURVE_LOCK item and reports true when it equals 1. Read
 * fetches the item once with high priority, parses it in the callback and raises the initialized
 * notification. For client devices it then attaches to the device variable so that value changes
 * update the copy. IsFeatureEnabled ignores the requested name and answers from the cached number
 * alone.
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
    /// Indicates whether the CM curve lock is set.
    /// </summary>
    public class IsCMMatrixLocked : FeatureBase
    {
        /// <summary>
        /// Starts at 0, which reads as unlocked, until a successful parse stores another value.
        /// </summary>
        int curveLockVal;

        public IsCMMatrixLocked(string name, string value, IDeviceBase device, ILogger logger)
            : base(name, device, logger) { }

        /// <summary>
        /// service to read from device
        /// </summary>
        public override void Read()
        {
            if (_Device == null)
            {
                // A null device ends Read without reading and without raising
                // OnFeatureInitialized.
                return;
            }

            SOLRELIO.Data.ItemCollection items = new SOLRELIO.Data.ItemCollection();
            items.Add(new Item("CM_CURVE_LOCK"));

            _Device.ReadAsync(new OperationContext { Priority = Priorities.High }, items,
                new DeviceReadCallback((readResponse) =>
                {
                    // An empty or incomplete response still completes initialization, but it keeps
                    // the previous cached value and skips the subscription.
                    if (readResponse == null || readResponse.ResultCollection == null ||
                        !readResponse.ResultCollection.Contains("CM_CURVE_LOCK") || readResponse.ResultCollection["CM_CURVE_LOCK"].Value == null)
                    {
                        _IsInitialized = true;
                        base.OnFeatureInitialized(_Name);
                        return;
                    }
                    // A parse failure sets curveLockVal to 0, so the lock then reports false.
                    bool _parse = Int32.TryParse(readResponse.ResultCollection["CM_CURVE_LOCK"].Value.ToString(), out curveLockVal);
                    if (!_parse)
                    {
                        _Log.Error("IsCMMatrixLocked :: InitializeFeature : Failed to parse the CM_CURVE_LOCK response value",
                            LogType.ConsoleFile);
                    }
                    // The notification is raised before the variable is bound, using the value
                    // just parsed.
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

            IVariable curveLockContainer = ((IClientDevice)_Device).GetOrCreateVariable("CM_CURVE_LOCK");

            if (curveLockContainer != null)
            {
                if (curveLockContainer.Value != null)
                {
                    // The variable's existing value is parsed again and takes precedence over the
                    // value from the read response.
                    bool _parse = Int32.TryParse(curveLockContainer.Value.ToString(), out curveLockVal);
                    if (!_parse)
                    {
                        _Log.Error("IsCMMatrixLocked :: InitializeFeature : Failed to parse the CM_CURVE_LOCK response value",
                            LogType.ConsoleFile);
                    }
                }
                curveLockContainer.ValueChanged += new ValueChangedDelegate(curveLockContainer_ValueChanged);
            }
        }

        void curveLockContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                // Updates arrive through this handler after initialization. A null value is
                // ignored, and non-integer text resets the cache to 0.
                bool _parse = Int32.TryParse(args.Value.ToString(), out curveLockVal);
                if (!_parse)
                {
                    _Log.Error("IsCMMatrixLocked :: InitializeFeature : Failed to parse the CM_CURVE_LOCK response value",
                        LogType.ConsoleFile);
                }
            }
        }

        public override bool IsFeatureEnabled(string name)
        {
            // With no device the lock reports false, whatever was cached.
            if (_Device == null)
            {
                return false;
            }

            // The name argument plays no part: only 1 yields true, and 0, 2 or any other number
            // yields false.
            if (curveLockVal == 1)
            {
                return true;
            }
            return false;

        }
    }
}
