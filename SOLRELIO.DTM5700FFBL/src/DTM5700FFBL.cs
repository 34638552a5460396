            /*
             * Defines shared mode and status constants, plus feature classes that each answer
             * IsFeatureEnabled queries from one or two cached device parameters. Every feature
             * follows the same path. Read starts a low-priority asynchronous read of its parameter
             * names. The callback parses the result into a private field, marks the feature
             * initialized and raises OnFeatureInitialized. If the device is an IClientDevice,
             * InitializeFeatureVariables then re-parses the client variable and subscribes to its
             * ValueChanged event, so later changes keep the field current. IsFeatureEnabled only
             * inspects the cached field, so until a value arrives it answers from the field's
             * default.
             */
            using System;
using System.Linq;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.DTM;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.Util;
using SOLRELIO.Feature;
using SOLRELIO.Delegates;
using System.Windows;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Enclosure class containing various constants used throughout the application.
    /// </summary>
    public class DTM5700FFConstants
    {
        public const bool NotInService = false;
        public const bool InService = true;
        /// <summary>
        /// The mode values are distinct single bits (4, 8, 16, 128), so they can be combined or
        /// tested with a bitwise AND without overlapping each other.
        /// </summary>
        public const int ModeAuto = 8;
        public const int ModeCascade = 4;
        public const int ModeManual = 16;
        public const int ModeOOS = 128;
        public const int Upscale = 0;
        public const int Downscale = 1;
        public const int ProcessVariableStatusValue = 192;
        /// <summary>
        /// The ModeStatus strings below are plain key names, one per block kind; the three cutoff
        /// strings further down are upper-case parameter names of the same form the features in
        /// this file read.
        /// </summary>
        public const string MeasurementBlkModeStatus = "MeasurementBlkModeStatus";
        public const string ResourceBlkModeStatus = "ResourceBlkModeStatus";
        public const string DeviceTBModeStatus = "DeviceTBModeStatus";
        public const string TotalInventoryModeStatus = "TotalInventoryModeStatus";
        public const string MeterVerificationModeStatus = "MeterVerificationModeStatus";
        public const string PetroleumMeasurementModeStatus = "PetroleumMeasurementModeStatus";
        public const string ConcentrationMeasurementModeStatus = "ConcentrationMeasurementModeStatus";
        public const string APMModeStatus = "APMModeStatus";
        public const string MassFlowCutoff = "MFLOW_LOW_CUTOFF";
        public const string VolumeFlowCutoff = "VFLOW_LOW_CUTOFF";
        public const string GsvCutoff = "GSV_CUTOFF";
    }

    /// <summary>
    /// Caches the permanent and temporary license codes and answers license queries by testing one
    /// bit per feature name in either code.
    /// </summary>
    class FeatureKeyLicense : FeatureBase
    {
        /// <summary>
        /// Both codes start at 0, so every license query returns false until a read or change
        /// notification parses a value.
        /// </summary>
        private uint _PermanentLicenseCode;
        private uint _TemporaryLicenseCode;

        /// <summary>
        /// The value argument is not stored; only name, device and logger reach the base class.
        /// </summary>
        public FeatureKeyLicense(string name, string value, IDeviceBase device, ILogger logger)
            : base(name, device, logger)
        {

        }

        /// <summary>
        /// Reads both license parameters in a single request, so the codes are parsed from the same
        /// response.
        /// </summary>
        public override void Read()
        {
            // With no device there is nothing to read, so the feature is never marked initialized
            // by this call.
            if (_Device == null)
            {
                return;
            }

            var items = new SOLRELIO.Data.ItemCollection();
            var options = new SOLRELIO.Common.OperationContext() { Priority = Priorities.Low };

            items.AddItems(new string[] { "tb_DEVICE_PERM_LICENSE", "tb_DEVICE_TEMP_LICENSE" });

            _Device.ReadAsync(options, items,
                (readResponse) =>
                {
                    bool responseReceived = false;

                    // Both parameters must be present and non-null before either is parsed; if one
                    // is missing, neither code is touched and the old values stay.
                    if (readResponse != null && readResponse.ResultCollection != null &&
                        readResponse.ResultCollection.Contains("tb_DEVICE_PERM_LICENSE") &&
                        readResponse.ResultCollection.Contains("tb_DEVICE_TEMP_LICENSE") &&
                        readResponse.ResultCollection["tb_DEVICE_PERM_LICENSE"].Value != null &&
                        readResponse.ResultCollection["tb_DEVICE_TEMP_LICENSE"].Value != null)
                    {
                        responseReceived = true;

                        // TryParse writes 0 into the field when it fails, so a bad reply clears
                        // that license code rather than keeping the previous one. Both parses run
                        // before the failure check, so one bad value does not stop the other from
                        // being stored.
                        bool permanentParseResult = UInt32.TryParse(readResponse.ResultCollection["tb_DEVICE_PERM_LICENSE"].Value.ToString(), out _PermanentLicenseCode);
                        bool tempraryParseResult = UInt32.TryParse(readResponse.ResultCollection["tb_DEVICE_TEMP_LICENSE"].Value.ToString(), out _TemporaryLicenseCode);

                        if (!permanentParseResult || !tempraryParseResult)
                        {
                            _Log.Error("FeatureKeyLicense::InitializeFeature:Failed to parse the License response value");
                        }
                    }

                    // The feature is reported initialized even when the response was missing or
                    // unparsable, so listeners cannot rely on initialization meaning the codes are
                    // valid.
                    _IsInitialized = true;
                    OnFeatureInitialized(_Name);

                    // Variable subscription only follows a complete reply, and only for client
                    // devices, which is the precondition InitializeFeatureVariables relies on for
                    // its cast.
                    if (responseReceived && _Device is IClientDevice)
                    {
                        InitializeFeatureVariables();
                    }
                });
        }

        /// <summary>
        /// Re-reads both codes from the client variable cache and hooks their ValueChanged events,
        /// so later changes to either parameter update the cached codes without another Read.
        /// </summary>
        private void InitializeFeatureVariables()
        {
            if (_Device == null)
            {
                return;
            }

            // The cast is not null-checked; callers reach this only after confirming _Device is an
            // IClientDevice.
            IVariable permanentLicenseContainer = (_Device as IClientDevice).GetOrCreateVariable("tb_DEVICE_PERM_LICENSE");

            if (permanentLicenseContainer != null)
            {
                // A null variable value leaves the code parsed from the read response in place,
                // but the change handler is still attached.
                if (permanentLicenseContainer.Value != null)
                {
                    bool permanentLicenseParseResult = UInt32.TryParse(permanentLicenseContainer.Value.ToString(), out _PermanentLicenseCode);

                    if (!permanentLicenseParseResult)
                    {
                        _Log.Error("FeatureKeyLicense::InitializeFeatureVariables:Failed to parse the Permanent License value");
                    }
                }

                permanentLicenseContainer.ValueChanged += PermanentLicenseContainer_ValueChanged;
            }

            IVariable tempropraryLicenseContainer = (_Device as IClientDevice).GetOrCreateVariable("tb_DEVICE_TEMP_LICENSE");

            if (tempropraryLicenseContainer != null)
            {
                if (tempropraryLicenseContainer.Value != null)
                {
                    bool temporaryLicenseParseResult = UInt32.TryParse(tempropraryLicenseContainer.Value.ToString(), out _TemporaryLicenseCode);

                    if (!temporaryLicenseParseResult)
                    {
                        _Log.Error("FeatureKeyLicense::InitializeFeatureVariables:Failed to parse the Temprorary License value");
                    }
                }

                tempropraryLicenseContainer.ValueChanged += TempropraryLicenseContainer_ValueChanged;
            }

        }

        /// <summary>
        /// Keeps the permanent code in step with device changes; a null value is ignored, while an
        /// unparsable one resets the code to 0 through TryParse.
        /// </summary>
        void PermanentLicenseContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                bool permanentLicenseParseResult = UInt32.TryParse(args.Value.ToString(), out _PermanentLicenseCode);

                if (!permanentLicenseParseResult)
                {
                    _Log.Error("FeatureKeyLicense::permanentLicenseContainer_ValueChanged:Failed to parse the Permanent value");
                }
            }
        }

        /// <summary>
        /// Same as the permanent handler, but for the temporary code.
        /// </summary>
        void TempropraryLicenseContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                bool temporaryLicenseParseResult = UInt32.TryParse(args.Value.ToString(), out _TemporaryLicenseCode);

                if (!temporaryLicenseParseResult)
                {
                    _Log.Error("FeatureKeyLicense::tempropraryLicenseContainer_ValueChanged:Failed to parse the Temprorary value");
                }
            }
        }

        /// <summary>
        /// Each known name maps to one bit, and the feature counts as licensed if that bit is set
        /// in either the temporary or the permanent code. For example, temporary 0 and permanent 24
        /// (16 + 8) makes IsAPIFeatureLicensed and IsCMFeatureLicensed true and every other name
        /// false. Unknown names fall through the switch and return false.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            bool result = false;

            switch (name)
            {
                case "IsAPIFeatureLicensed":
                    if ((_TemporaryLicenseCode & 16u) != 0 ||
                        (_PermanentLicenseCode & 16u) != 0)
                    {
                        result = true;
                    }
                    break;
                case "IsCMFeatureLicensed":
                    if ((_TemporaryLicenseCode & 8u) != 0 ||
                        (_PermanentLicenseCode & 8u) != 0)
                    {
                        result = true;
                    }
                    break;
                // Three separate bits (32768, 2048, 8192) back the three APM names, so each can be
                // licensed independently.
                case "IsAPMSingleLiquidLicensed":
                    if ((_TemporaryLicenseCode & 32768u) != 0 ||
                        (_PermanentLicenseCode & 32768u) != 0)
                    {
                        result = true;
                    }
                    break;
                case "IsAPMTMRGasLicensed":
                    if ((_TemporaryLicenseCode & 2048u) != 0 ||
                        (_PermanentLicenseCode & 2048u) != 0)
                    {
                        result = true;
                    }
                    break;

                case "IsAPMPVRLiquidLicensed":
                    if ((_TemporaryLicenseCode & 8192u) != 0 ||
                        (_PermanentLicenseCode & 8192u) != 0)
                    {
                        result = true;
                    }
                    break;

                case "IsHistorianDownloadLicensed":
                    if ((_TemporaryLicenseCode & 16384u) != 0 ||
                        (_PermanentLicenseCode & 16384u) != 0)
                    {
                        result = true;
                    }
                    break;
                case "IsMeterVerificationFeatureLicensed":
                    if ((_TemporaryLicenseCode & 4096u) != 0 ||
                        (_PermanentLicenseCode & 4096u) != 0)
                    {
                        result = true;
                    }
                    break;
            }

            // Every query is logged at debug level with its result, including queries for unknown
            // names.
            _Log.Debug("Feature Enabled for " + name + " result : " + result.ToString());

            return result;
        }

    }


    /// <summary>
    /// Tracks the VOL_FLOW_TYPE parameter as a byte and reports enabled only when it equals 1.
    /// </summary>
    class IsGSVCoilEnabled : FeatureBase
    {
        /// <summary>
        /// Starts at 0, so the feature reads as disabled until a value is parsed.
        /// </summary>
        private byte _IsGSVEnabled;

        public IsGSVCoilEnabled(string name, string value, IDeviceBase device, ILogger logger)
            : base(name, device, logger)
        {

        }

        /// <summary>
        /// Reads VOL_FLOW_TYPE once at low priority; the callback stores the value and then
        /// switches to change notifications for client devices.
        /// </summary>
        public override void Read()
        {
            if (_Device == null)
            {
                return;
            }

            var items = new ItemCollection();
            items.Add(new Item("VOL_FLOW_TYPE"));
            var options = new OperationContext() { Priority = Priorities.Low };


            _Device.ReadAsync(options, items,
                (readResponse) =>
                {
                    bool responseReceived = false;

                    if (readResponse != null && readResponse.ResultCollection != null &&
                        readResponse.ResultCollection.Contains("VOL_FLOW_TYPE") &&
                        readResponse.ResultCollection["VOL_FLOW_TYPE"].Value != null)
                    {
                        responseReceived = true;

                        // Byte.TryParse fails for anything outside 0 to 255 or not an integer
                        // string, and then stores 0, which counts as disabled.
                        bool responseParseResult = Byte.TryParse(readResponse.ResultCollection["VOL_FLOW_TYPE"].Value.ToString(), out _IsGSVEnabled);

                        if (!responseParseResult)
                        {
                            _Log.Error("IsGSVCoilEnabled::InitializeFeature:Failed to parse the GSV response value");
                        }

                    }

                    // Initialization is signalled before InitializeFeatureVariables runs, so a
                    // listener reacting to it sees the value from the read response, not yet any
                    // re-parse of the variable.
                    _IsInitialized = true;
                    OnFeatureInitialized(_Name);

                    if (responseReceived && _Device is IClientDevice)
                    {
                        InitializeFeatureVariables();
                    }
                });
        }

        /// <summary>
        /// Re-parses the cached VOL_FLOW_TYPE variable and subscribes to its changes; it must only
        /// be called when _Device is an IClientDevice because of the unchecked cast.
        /// </summary>
        private void InitializeFeatureVariables()
        {
            if (_Device == null)
            {
                return;
            }

            IVariable gsvContainer =
                (_Device as IClientDevice).GetOrCreateVariable("VOL_FLOW_TYPE");

            if (gsvContainer != null)
            {
                if (gsvContainer.Value != null)
                {
                    bool gsvParseResult = Byte.TryParse(gsvContainer.Value.ToString(), out _IsGSVEnabled);

                    if (!gsvParseResult)
                    {
                        _Log.Error("IsGSVCoilEnabled::InitializeFeature:Failed to parse the GSV response value");
                    }

                }

                gsvContainer.ValueChanged += GsvContainer_ValueChanged;
            }
        }

        /// <summary>
        /// A null value leaves the stored byte unchanged; an unparsable one sets it to 0.
        /// </summary>
        void GsvContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                bool gsvParseResult = Byte.TryParse(args.Value.ToString(), out _IsGSVEnabled);

                if (!gsvParseResult)
                {
                    _Log.Error("IsGSVCoilEnabled::InitializeFeature:Failed to parse the GSV response value");
                }

            }
        }

        /// <summary>
        /// The name argument is ignored; only the value 1 enables, so 0, 2 or any other byte
        /// returns false.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            if (_IsGSVEnabled == 1)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Combines the PM_EN parameter with the API license bit: both must hold for the feature to be
    /// enabled.
    /// </summary>
    class IsAPIEnabled : FeatureBase
    {
        /// <summary>
        /// Starts false, so the feature is disabled until PM_EN is read as true.
        /// </summary>
        private bool _IsAPIEnabled;

        public IsAPIEnabled(string name, string value, IDeviceBase device, ILogger logger)
            : base(name, device, logger)
        {

        }

        public override void Read()
        {
            if (_Device == null)
            {
                return;
            }

            var items = new ItemCollection();
            items.Add(new Item("PM_EN"));
            var options = new OperationContext() { Priority = Priorities.Low };


            _Device.ReadAsync(options, items,
                (readResponse) =>
                {
                    bool responseReceived = false;

                    if (readResponse != null && readResponse.ResultCollection != null &&
                        readResponse.ResultCollection.Contains("PM_EN") &&
                        readResponse.ResultCollection["PM_EN"].Value != null)
                    {
                        responseReceived = true;

                        // Boolean.TryParse accepts only "True" or "False" text, in any letter case
                        // and with surrounding whitespace allowed. A numeric rendering such as "1"
                        // fails and leaves the flag false.
                        bool responseParseResult = Boolean.TryParse(readResponse.ResultCollection["PM_EN"].Value.ToString(), out _IsAPIEnabled);

                        if (!responseParseResult)
                        {
                            _Log.Error("IsAPIEnabled::InitializeFeature:Failed to parse the API response value");
                        }

                    }

                    _IsInitialized = true;
                    OnFeatureInitialized(_Name);

                    if (responseReceived && _Device is IClientDevice)
                    {
                        InitializeFeatureVariables();
                    }
                });
        }

        /// <summary>
        /// Same pattern as the other features: re-read the cached PM_EN variable, then follow its
        /// changes; only valid when _Device is an IClientDevice.
        /// </summary>
        private void InitializeFeatureVariables()
        {
            if (_Device == null)
            {
                return;
            }

            IVariable gsvContainer =
                (_Device as IClientDevice).GetOrCreateVariable("PM_EN");

            if (gsvContainer != null)
            {
                if (gsvContainer.Value != null)
                {
                    bool gsvParseResult = Boolean.TryParse(gsvContainer.Value.ToString(), out _IsAPIEnabled);

                    if (!gsvParseResult)
                    {
                        _Log.Error("IsAPIEnabled::InitializeFeature:Failed to parse the API response value");
                    }
                }

                gsvContainer.ValueChanged += GsvContainer_ValueChanged;
            }
        }

        /// <summary>
        /// Updates the flag on each PM_EN change; unparsable text sets it to false.
        /// </summary>
        void GsvContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                bool gsvParseResult = Boolean.TryParse(args.Value.ToString(), out _IsAPIEnabled);

                if (!gsvParseResult)
                {
                    _Log.Error("IsAPIEnabled::InitializeFeature:Failed to parse the API response value");
                }
            }
        }
        /// <summary>
        /// The license check is delegated to the device under the name IsAPIFeatureLicensed, the
        /// same name FeatureKeyLicense answers from bit 16. Both it and the cached PM_EN flag must
        /// be true.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            if (_Device == null)
            {
                return false;
            }

            // Because && short-circuits, the license query, and its debug log line, always run
            // first, even when the PM_EN flag is false.
            if (_Device.IsFeatureEnabled("IsAPIFeatureLicensed") && _IsAPIEnabled)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Mirrors IsAPIEnabled for the CM_EN parameter and the CM license bit.
    /// </summary>
    class IsCMEnabled : FeatureBase
    {
        /// <summary>
        /// Starts false, so CM counts as disabled until CM_EN parses as true.
        /// </summary>
        private bool _IsCMEnabled;

        public IsCMEnabled(string name, string value, IDeviceBase device, ILogger logger)
            : base(name, device, logger)
        {

        }

        public override void Read()
        {
            if (_Device == null)
            {
                return;
            }

            var items = new ItemCollection();
            items.Add(new Item("CM_EN"));
            var options = new OperationContext() { Priority = Priorities.Low };


            _Device.ReadAsync(options, items,
                (readResponse) =>
                {
                    bool responseReceived = false;

                    if (readResponse != null && readResponse.ResultCollection != null &&
                        readResponse.ResultCollection.Contains("CM_EN") &&
                        readResponse.ResultCollection["CM_EN"].Value != null)
                    {
                        responseReceived = true;

                        // As with PM_EN, only "True" or "False" text parses; anything else stores
                        // false.
                        bool responseParseResult = Boolean.TryParse(readResponse.ResultCollection["CM_EN"].Value.ToString(), out _IsCMEnabled);

                        if (!responseParseResult)
                        {
                            _Log.Error("IsCMEnabled::InitializeFeature:Failed to parse the CM response value");
                        }

                    }

                    _IsInitialized = true;
                    OnFeatureInitialized(_Name);

                    if (responseReceived && _Device is IClientDevice)
                    {
                        InitializeFeatureVariables();
                    }
                });
        }

        /// <summary>
        /// Re-reads the cached CM_EN variable and follows its changes; requires _Device to be an
        /// IClientDevice.
        /// </summary>
        private void InitializeFeatureVariables()
        {
            if (_Device == null)
            {
                return;
            }

            IVariable gsvContainer =
                (_Device as IClientDevice).GetOrCreateVariable("CM_EN");

            if (gsvContainer != null)
            {
                if (gsvContainer.Value != null)
                {
                    bool gsvParseResult = Boolean.TryParse(gsvContainer.Value.ToString(), out _IsCMEnabled);

                    if (!gsvParseResult)
                    {
                        _Log.Error("IsCMEnabled::InitializeFeature:Failed to parse the CM response value");
                    }
                }

                gsvContainer.ValueChanged += GsvContainer_ValueChanged;
            }
        }

        /// <summary>
        /// Updates the CM flag on each change; unparsable text sets it to false.
        /// </summary>
        void GsvContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                bool gsvParseResult = Boolean.TryParse(args.Value.ToString(), out _IsCMEnabled);

                if (!gsvParseResult)
                {
                    _Log.Error("IsCMEnabled::InitializeFeature:Failed to parse the CM response value");
                }
            }
        }
        /// <summary>
        /// Enabled only when the device reports IsCMFeatureLicensed, which FeatureKeyLicense
        /// answers from bit 8, and the cached CM_EN flag is true.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            if (_Device == null)
            {
                return false;
            }

            if (_Device.IsFeatureEnabled("IsCMFeatureLicensed") && _IsCMEnabled)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Holds the SENSOR_CODE_MEASURE value and reports enabled only when it equals 1.
    /// </summary>
    class IsStraightTubeSensor : FeatureBase
    {
        /// <summary>
        /// Starts at 0, which counts as disabled.
        /// </summary>
        private ushort _IsStraightTubeSensor;

        public IsStraightTubeSensor(string name, string value, IDeviceBase device, ILogger logger)
            : base(name, device, logger)
        {

        }

        /// <summary>
        /// Reads SENSOR_CODE_MEASURE asynchronously, then, like the other features, follows the
        /// client variable once a complete reply arrives.
        /// </summary>
        public override void Read()
        {
            if (_Device == null)
            {
                return;
            }

            var items = new ItemCollection();
            items.Add(new Item("SENSOR_CODE_MEASURE"));
            var options = new OperationContext() { Priority = Priorities.Low };


            _Device.ReadAsync(options, items,
                (readResponse) =>
                {
                    bool responseReceived = false;

                    if (readResponse != null && readResponse.ResultCollection != null &&
                        readResponse.ResultCollection.Contains("SENSOR_CODE_MEASURE") &&
                        readResponse.ResultCollection["SENSOR_CODE_MEASURE"].Value != null)
                    {
                        responseReceived = true;

                        // ushort.TryParse fails for negative values or values above 65535, and in
                        // that case stores 0.
                        bool responseParseResult = ushort.TryParse(readResponse.ResultCollection["SENSOR_CODE_MEASURE"].Value.ToString(), out _IsStraightTubeSensor);

                        if (!responseParseResult)
                        {
                            _Log.Error("IsStraightTubeSensor::InitializeFeature:Failed to parse the Sensor Code response value");
                        }

                    }

                    _IsInitialized = true;
                    OnFeatureInitialized(_Name);

                    if (responseReceived && _Device is IClientDevice)
                    {
                        InitializeFeatureVariables();
                    }
                });

            if (_Device is IClientDevice)
            {
               InitializeFeatureVariables();
            }

        }

        /// <summary>
        /// Parses the cached SENSOR_CODE_MEASURE variable if it has a value and attaches the change
        /// handler; requires _Device to be an IClientDevice.
        /// </summary>
        private void InitializeFeatureVariables()
        {
            if (_Device == null)
            {
                return;
            }

            IVariable gsvContainer =
                (_Device as IClientDevice).GetOrCreateVariable("SENSOR_CODE_MEASURE");

            if (gsvContainer != null)
            {
                if (gsvContainer.Value != null)
                {
                    bool gsvParseResult = ushort.TryParse(gsvContainer.Value.ToString(), out _IsStraightTubeSensor);

                    if (!gsvParseResult)
                    {
                        _Log.Error("IsStraightTubeSensor::InitializeFeature:Failed to parse the Sensor Code response value");
                    }
                }

                gsvContainer.ValueChanged += GsvContainer_ValueChanged;
            }
        }

        /// <summary>
        /// A null value is ignored; an unparsable one resets the code to 0.
        /// </summary>
        void GsvContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                bool gsvParseResult = ushort.TryParse(args.Value.ToString(), out _IsStraightTubeSensor);

                if (!gsvParseResult)
                {
                    _Log.Error("IsStraightTubeSensor::InitializeFeature:Failed to parse the Sensor Code response value");
                }
            }
        }
        /// <summary>
        /// The name argument is ignored; only the exact code 1 enables, so a code of 2 or 0 both
        /// return false.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            if (_IsStraightTubeSensor == 1)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Caches CORE_DEVICE_TYPE as an int and answers two names by matching it against two specific
    /// values.
    /// </summary>
    class IsCoreProcessorConnected : FeatureBase
    {
        /// <summary>
        /// The initial 1000 matches neither 40 nor 50, so both queries return false until a value
        /// is read. A failed parse later stores 0, which also matches neither.
        /// </summary>
        private int _IsCoreProcessorConnected = 1000;

        public IsCoreProcessorConnected(string name, string value, IDeviceBase device, ILogger logger)
            : base(name, device, logger)
        {

        }

        /// <summary>
        /// Reads CORE_DEVICE_TYPE once at low priority and, for client devices with a complete
        /// reply, switches to following the variable.
        /// </summary>
        public override void Read()
        {
            if (_Device == null)
            {
                return;
            }

            var items = new ItemCollection();
            items.Add(new Item("CORE_DEVICE_TYPE"));
            var options = new OperationContext() { Priority = Priorities.Low };


            _Device.ReadAsync(options, items,
                (readResponse) =>
                {
                    bool responseReceived = false;

                    if (readResponse != null && readResponse.ResultCollection != null &&
                        readResponse.ResultCollection.Contains("CORE_DEVICE_TYPE") &&
                        readResponse.ResultCollection["CORE_DEVICE_TYPE"].Value != null)
                    {
                        responseReceived = true;

                        bool responseParseResult = Int32.TryParse(readResponse.ResultCollection["CORE_DEVICE_TYPE"].Value.ToString(), out _IsCoreProcessorConnected);

                        if (!responseParseResult)
                        {
                            _Log.Error("IsCoreProcessorConnected::InitializeFeature:Failed to parse the Core device Type response value");
                        }

                    }

                    _IsInitialized = true;
                    OnFeatureInitialized(_Name);

                    if (responseReceived && _Device is IClientDevice)
                    {
                        InitializeFeatureVariables();
                    }
                });
        }

        /// <summary>
        /// Re-parses the cached CORE_DEVICE_TYPE variable and subscribes to its changes; requires
        /// _Device to be an IClientDevice.
        /// </summary>
        private void InitializeFeatureVariables()
        {
            if (_Device == null)
            {
                return;
            }

            IVariable coreType =
                (_Device as IClientDevice).GetOrCreateVariable("CORE_DEVICE_TYPE");

            if (coreType != null)
            {
                if (coreType.Value != null)
                {
                    bool gsvParseResult = Int32.TryParse(coreType.Value.ToString(), out _IsCoreProcessorConnected);

                    if (!gsvParseResult)
                    {
                        _Log.Error("IsCoreProcessorConnected::InitializeFeature:Failed to parse the Core device Type response value");
                    }
                }

                coreType.ValueChanged += CoreTypeContainer_ValueChanged;
            }
        }

        /// <summary>
        /// Keeps the cached type current; null values are skipped and unparsable ones store 0.
        /// </summary>
        void CoreTypeContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                bool gsvParseResult = Int32.TryParse(args.Value.ToString(), out _IsCoreProcessorConnected);

                if (!gsvParseResult)
                {
                    _Log.Error("IsCoreProcessorConnected::InitializeFeature:Failed to parse the Core device Type response value");
                }
            }
        }
        /// <summary>
        /// IsEnhancedCoreProcessorConnected is true only for 50, and IsCoreProcessorConnected only
        /// for 40. Any other name returns false whatever the stored value, so at most one of the
        /// two names can be true at a time.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            if (name == "IsEnhancedCoreProcessorConnected")
            {
                if (_IsCoreProcessorConnected == 50)
                {
                    return true;
                }
            }
            else if (name == "IsCoreProcessorConnected")
            {
                if (_IsCoreProcessorConnected == 40)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Caches WRITE_LOCK as an int and maps it to a yes or no answer.
    /// </summary>
    class IsWriteLockEnabled : FeatureBase
    {
        /// <summary>
        /// Starts at 0, which falls into the final branch of IsFeatureEnabled and reads as false.
        /// </summary>
        private int _IsWriteLockEnabled;

        public IsWriteLockEnabled(string name, string value, IDeviceBase device, ILogger logger)
            : base(name, device, logger)
        {

        }

        /// <summary>
        /// Reads WRITE_LOCK asynchronously and, once a complete reply arrives from a client device,
        /// follows its variable for changes.
        /// </summary>
        public override void Read()
        {
            if (_Device == null)
            {
                return;
            }

            var items = new ItemCollection();
            items.Add(new Item("WRITE_LOCK"));
            var options = new OperationContext() { Priority = Priorities.Low };


            _Device.ReadAsync(options, items,
                (readResponse) =>
                {
                    bool responseReceived = false;

                    if (readResponse != null && readResponse.ResultCollection != null &&
                        readResponse.ResultCollection.Contains("WRITE_LOCK") &&
                        readResponse.ResultCollection["WRITE_LOCK"].Value != null)
                    {
                        responseReceived = true;

                        // A failed parse stores 0, which IsFeatureEnabled treats the same as any
                        // value other than 2.
                        bool responseParseResult = Int32.TryParse(readResponse.ResultCollection["WRITE_LOCK"].Value.ToString(), out _IsWriteLockEnabled);

                        if (!responseParseResult)
                        {
                            _Log.Error("IsWriteLockEnabled::InitializeFeature:Failed to parse the  Write Lock Enabled response value");
                        }

                    }

                    _IsInitialized = true;
                    OnFeatureInitialized(_Name);

                    if (responseReceived && _Device is IClientDevice)
                    {
                        InitializeFeatureVariables();
                    }
                });
        }

        /// <summary>
        /// Re-parses the cached WRITE_LOCK variable and hooks its ValueChanged event; requires
        /// _Device to be an IClientDevice.
        /// </summary>
        private void InitializeFeatureVariables()
        {
            if (_Device == null)
            {
                return;
            }

            IVariable writeLockContainer =
                (_Device as IClientDevice).GetOrCreateVariable("WRITE_LOCK");

            if (writeLockContainer != null)
            {
                if (writeLockContainer.Value != null)
                {
                    bool parseResult = Int32.TryParse(writeLockContainer.Value.ToString(), out _IsWriteLockEnabled);

                    if (!parseResult)
                    {
                        _Log.Error("IsWriteLockEnabled::InitializeFeature:Failed to parse the Write Lock Enabled response value");
                    }
                }

                writeLockContainer.ValueChanged += WriteLockContainer_ValueChanged;
            }
        }

        /// <summary>
        /// Updates the cached lock value on each change; null values are ignored.
        /// </summary>
        void WriteLockContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                bool parseResult = Int32.TryParse(args.Value.ToString(), out _IsWriteLockEnabled);

                if (!parseResult)
                {
                    _Log.Error("IsWriteLockEnabled::InitializeFeature:Failed to parse the Write Lock Enabled response value");
                }
            }
        }

        /// <summary>
        /// The name argument is ignored. Only the value 2 returns true; 1 is checked explicitly but
        /// returns false, exactly like 0 or any other value.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            if (_IsWriteLockEnabled == 1)
            {
                return false;
            }
            else if (_IsWriteLockEnabled == 2)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
  
}
