/*
 * Tracks the actual mode of the device transducer block as an integer bit set and answers mode
 * queries by testing bits in it. Read fetches "device_tb_block_actual" once, asynchronously,
 * stores the parsed value, marks the feature initialized and, for a client device, subscribes to
 * variables so the value stays current. Changes to the actual variable are parsed directly, while
 * changes to either target variable trigger a fresh device read of the actual value.
 * IsFeatureEnabled only reads the shared field, so its answer reflects whichever read or event
 * wrote it last.
 */
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Feature;
using SOLRELIO.Device;
using SOLRELIO.Util;
using System;
using System.Linq;

namespace SOLRELIO.DTM5700FFBL
{
    class DeviceBlockStatusFeature : FeatureBase
    {
        /// <summary>
        /// Last parsed actual-mode bit set. It is 0 until a read or change event writes it, and
        /// int.TryParse also writes 0 when parsing fails.
        /// </summary>
        int _DeviceTBBlockStatus;
        public DeviceBlockStatusFeature(string name, string value, IDeviceBase device, ILogger logger)
            : base(name, device, logger)
        {
        }

        /// <summary>
        /// With no device this returns before any read, so OnFeatureInitialized is not raised for
        /// this feature.
        /// </summary>
        public override void Read()
        {
            if (_Device == null)
            {
                return;
            }
            ItemCollection items = new ItemCollection();
            items.Add(new Item("device_tb_block_actual"));
            _Device.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = SOLRELIO.Core.Priorities.Local }, items, readResponse =>
            {
                // A missing or null result still marks the feature initialized and raises the
                // event. The status keeps its previous value, and no variable subscriptions are
                // made on this path.
                if (readResponse == null || readResponse.ResultCollection == null || !readResponse.ResultCollection.Contains("device_tb_block_actual") ||  readResponse.ResultCollection["device_tb_block_actual"].Value == null)
                {
                    _IsInitialized = true;
                    OnFeatureInitialized(_Name);
                    return;
                }

                // The value is parsed from its string form. For example, "20" becomes 20, with the
                // bits worth 16 and 4 set. A non-numeric string leaves the status at 0.
                bool validParse = int.TryParse(readResponse.ResultCollection["device_tb_block_actual"].Value.ToString(), out _DeviceTBBlockStatus);

                if (!validParse)
                {
                    _Log.Error("DeviceBlockStatusFeature::InitializeFeature:Failed to parse the Core device Type response value");
                }

                // Initialization is announced before the subscriptions below exist, so a change
                // arriving in between does not reach this feature.
                _IsInitialized = true;
                OnFeatureInitialized(_Name);

                // Only client devices provide GetOrCreateVariable. For any other device, the
                // status stays at the value read here. Each further Read on a client device
                // subscribes the handlers again.
                if ((_Device) is SOLRELIO.Device.IClientDevice)
                {
                 InitializeFeatureVariables();
                }

            });
        }

        private void InitializeFeatureVariables()
        {

            if (_Device == null)
            {
                return;
            }

            // The variable's current value is parsed before its change event is hooked, so the
            // status starts from the cached value rather than only the read result.
            IVariable deviceTBContainer = (_Device as SOLRELIO.Device.IClientDevice).GetOrCreateVariable("device_tb_block_actual");
            if (deviceTBContainer != null)
            {
                if (deviceTBContainer.Value != null)
                {

                    bool validParse = int.TryParse(deviceTBContainer.Value.ToString(), out _DeviceTBBlockStatus);

                    if (!validParse)
                    {
                        _Log.Error("DeviceBlockStatusFeature::InitializeFeature:Failed to parse the Core device Type response value");
                    }
                }
                deviceTBContainer.ValueChanged += DeviceTBContainer_ValueChanged;
            }

            // The transducer target and rb_mode_blk_target both feed one handler. A target change
            // does not carry the actual mode, so the handler re-reads it from the device.
            IVariable deviceTargetContainer = (_Device as SOLRELIO.Device.IClientDevice).GetOrCreateVariable("Device_tb_mode_blk_target");
            if (deviceTargetContainer != null)
            {
                deviceTargetContainer.ValueChanged += DeviceTBTargetContainer_ValueChanged;
            }
            
            IVariable rBModeBlkTarget = (_Device as SOLRELIO.Device.IClientDevice).GetOrCreateVariable("rb_mode_blk_target");
            if (rBModeBlkTarget != null)
            {
                rBModeBlkTarget.ValueChanged += DeviceTBTargetContainer_ValueChanged;
            }
        }

        /// <summary>
        /// Unlike Read, a missing or null response here just returns. It leaves both the status and
        /// the initialization flag untouched.
        /// </summary>
        private void DeviceTBTargetContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            ItemCollection items = new ItemCollection();
            items.Add(new Item("device_tb_block_actual"));
            _Device.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = SOLRELIO.Core.Priorities.Local }, items, readResponse =>
            {
                if (readResponse == null || readResponse.ResultCollection == null || !readResponse.ResultCollection.Contains("device_tb_block_actual") || readResponse.ResultCollection["device_tb_block_actual"].Value == null)
                {
                    return;
                }

                bool validParse = int.TryParse(readResponse.ResultCollection["device_tb_block_actual"].Value.ToString(), out _DeviceTBBlockStatus);

                if (!validParse)
                {
                    _Log.Error("DeviceBlockStatusFeature::InitializeFeature:Failed to parse the Device Block status response value");
                }
            });
        }

      

        private void DeviceTBContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {

            // Null args or a null value keep the previous status. Otherwise the new actual value
            // replaces it directly, without another device read.
            if (args != null && args.Value != null)
            {
                bool validParse = int.TryParse(args.Value.ToString(), out _DeviceTBBlockStatus);

                if (!validParse)
                {
                    _Log.Error("DeviceBlockStatusFeature::InitializeFeature:Failed to parse the Device Block Status response value");
                }
            }
        }

        /// <summary>
        /// Each recognised name tests one mask against the stored status. The masks 4 and 16 are
        /// literals, while the auto and out-of-service masks come from DTM5700FFConstants. For
        /// example, status 20 makes IsDeviceTBCASCADE and IsDeviceTBMANUAL true. Every false
        /// result, whether from an unknown name or an unset bit, logs an error showing the current
        /// status.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {

            if (name == "IsDeviceTBAUTO" && (_DeviceTBBlockStatus & DTM5700FFConstants.ModeAuto) == DTM5700FFConstants.ModeAuto)
            {
                return true;
            }
            if (name == "IsDeviceTBCASCADE" && (_DeviceTBBlockStatus & 4) == 4)
            {
                return true;
            }
            if (name == "IsDeviceTBMANUAL" && (_DeviceTBBlockStatus & 16) == 16)
            {
                return true;
            }
            if (name == "IsDeviceTBOOS" && (_DeviceTBBlockStatus & DTM5700FFConstants.ModeOOS) == DTM5700FFConstants.ModeOOS)
            {
                return true;
            }

            _Log.Error(string.Format("BlockModeStatusReadCommand::Read: Failed to set Block Mode Status. Value is: {0}", _DeviceTBBlockStatus));
            return false;
        }
    }
}
