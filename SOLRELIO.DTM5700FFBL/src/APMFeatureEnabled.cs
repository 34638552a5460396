/*
 * Keeps the integer read from the device item PAO_FLUID_TYPE and combines it with license checks
 * on the device to decide which APM functions count as enabled. Read issues a low-priority
 * asynchronous read, stores the parsed value and marks the feature initialized. For client devices
 * it then subscribes to the variable, so later changes update the stored integer. IsFeatureEnabled
 * never reads the item itself; it only consults the cached integer and the device's own
 * IsFeatureEnabled for the license names.
 */
using System;
using System.Linq;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.Feature;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Class APMFeatureEnabled
    /// </summary>
    internal class APMFeatureEnabled : FeatureBase
    {
        /// <summary>
        /// Cached PAO_FLUID_TYPE value. It stays 0 until a successful parse, and any failed
        /// int.TryParse resets it to 0, which makes every query below return false.
        /// </summary>
        private int _IsAPMEnabled;

        /// <summary>
        /// Constructor for the APMFeatureEnabled class
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="device"></param>
        /// <param name="logger"></param>
        public APMFeatureEnabled(string name, string value, IDeviceBase device, ILogger logger)
        : base(name, device, logger)
        {            
        }

        /// <summary>
        /// Function to Refresh the APM fluid type
        /// </summary>
        public override void Read()
        {
            // With no device the read is skipped, so the feature is never marked initialized and
            // no event is raised.
            if (_Device == null)
            {
                return;
            }
                var itemCollection = new ItemCollection {new Item("PAO_FLUID_TYPE")};

                _Device.ReadAsync(new OperationContext {Priority = SOLRELIO.Core.Priorities.Low}, itemCollection, readResponse =>
                    {
                    // A missing response, item or value still completes initialization and raises
                    // the event, but it returns before the variable subscription and keeps the
                    // current value.
                    if (readResponse == null || readResponse.ResultCollection == null ||
                        (!readResponse.ResultCollection.Contains("PAO_FLUID_TYPE") || readResponse.ResultCollection["PAO_FLUID_TYPE"].Value == null))
                    {
                        _IsInitialized = true;
                        OnFeatureInitialized(_Name);
                        return;
                    }
                    var parsed = int.TryParse(readResponse.ResultCollection["PAO_FLUID_TYPE"].Value.ToString(), out _IsAPMEnabled);
                    if (!parsed)
                    {
                        _Log.Error("APMFeatureEnabled::InitializeFeature:Failed to parse the APM response value", default(LogType));
                    }
                    _IsInitialized = true;
                    OnFeatureInitialized(_Name);

                    // Only IClientDevice offers GetOrCreateVariable, so other devices keep the
                    // value from this one read.
                    if (_Device is IClientDevice)
                    {
                        InitializeFeatureVariables();
                    }
                }
                    );

        }

        /// <summary>
        /// Function to initialize the feature variables
        /// </summary>
        private void InitializeFeatureVariables()
        {
            if (_Device == null)
            {
                return;
            }
            // The cast is non-null here because the only caller first checks that _Device is
            // IClientDevice.
            IVariable apmContainer = (_Device as IClientDevice).GetOrCreateVariable("PAO_FLUID_TYPE");
            if (apmContainer != null)
            {
                // A value already cached in the variable overrides the one taken from Read's
                // response.
                if (apmContainer.Value != null)
                {
                    var parsed = int.TryParse(apmContainer.Value.ToString(), out _IsAPMEnabled);
                    if (!parsed)
                    {
                        _Log.Error("APMFeatureEnabled::InitializeFeature:Failed to parse the APM response value",
                            default(LogType));
                    }
                }
                // From here on, each change of PAO_FLUID_TYPE updates _IsAPMEnabled through
                // ApmContainer_ValueChanged.
                apmContainer.ValueChanged += ApmContainer_ValueChanged;
            } 
        }

        /// <summary>
        /// Funtion to acquire the periodic polling value of the APM fluid type container
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void ApmContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // Null args or a null value keep the previous value. A non-numeric value resets it to
            // 0.
            if (args != null && args.Value != null)
            {
                var parsed = int.TryParse(args.Value.ToString(), out _IsAPMEnabled);
                if (!parsed)
                {
                    _Log.Error("APMFeatureEnabled::InitializeFeature:Failed to parse the APM response value", default(LogType));
                }
            }
        }

        /// <summary>
        /// Function to check the Feature
        /// </summary>
        /// <param name="name">Feature Name</param>
        /// <returns>boolean</returns>

        public override bool IsFeatureEnabled(string name)
        {
            // Starts false, so any path that does not set it true, including a license that is
            // present with a value of 0, returns false.
            var isenabled = false;
            if (_Device == null)
            {
                return false;
            }
            switch (name)
            {
                case "IsAPMEnabled":
                    // Any one of the three licenses is enough, and then any non-zero value enables
                    // APM. For example, with a value of 2 and only IsAPMPVRLiquidLicensed true,
                    // this case and IsAPMNetOilEnabled and IsAPMContVarNetOilEnabled return true,
                    // while IsAPMSingleLiquidEnabled (needs 1) and IsAPMTMREnabled (needs the gas
                    // license and 3) return false.
                    if (_Device.IsFeatureEnabled("IsAPMSingleLiquidLicensed")
                        || _Device.IsFeatureEnabled("IsAPMPVRLiquidLicensed")
                        || _Device.IsFeatureEnabled("IsAPMTMRGasLicensed"))
                    {
                        if (_IsAPMEnabled != 0)
                        {
                            isenabled = true;
                        }
                    }
                    else
                    {
                        isenabled = false;
                    }
                    break;
                case "IsAPMTMREnabled":
                    // Needs the gas license and a value of exactly 3; a liquid license alone never
                    // passes here.
                    isenabled = (_Device.IsFeatureEnabled("IsAPMTMRGasLicensed") && (_IsAPMEnabled == 3));
                    break;
                case "IsAPMSingleLiquidEnabled":
                    // Only the two liquid licenses count here, so a device holding just
                    // IsAPMTMRGasLicensed gets false even when the value is 1.
                    if (_Device.IsFeatureEnabled("IsAPMSingleLiquidLicensed")
                        || _Device.IsFeatureEnabled("IsAPMPVRLiquidLicensed"))
                    {
                        if (_IsAPMEnabled == 1)
                        { 
                             isenabled = true;      
                        }
                    }
                    else
                    {
                        isenabled = false;
                    }
                    break;
                case "IsAPMNetOilEnabled":
                    // Needs the PVR liquid license and a value of exactly 2.
                    isenabled = (_Device.IsFeatureEnabled("IsAPMPVRLiquidLicensed") && (_IsAPMEnabled == 2));
                    break;
                case "IsAPMContVarNetOilEnabled":
                    // Uses the same licenses as the single-liquid case but accepts any non-zero
                    // value, so 2 or 3 also pass when a liquid license is present.
                    if (_Device.IsFeatureEnabled("IsAPMSingleLiquidLicensed")
                        || _Device.IsFeatureEnabled("IsAPMPVRLiquidLicensed"))
                    {
                        if (_IsAPMEnabled != 0)
                        {
                            isenabled = true;
                        }
                    }
                    else
                    {
                        isenabled = false;
                    }
                    break;
                // Unrecognised names return false without logging.
                default:
                    isenabled = false;
                    break;
            }
            return isenabled;
        }
    }
}
