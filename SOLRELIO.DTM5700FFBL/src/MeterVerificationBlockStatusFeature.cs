/*
 * Maintains the meter verification transducer block's actual mode, read from "MV_TB_blk_actual",
 * as bits that IsFeatureEnabled tests by name. Read performs one asynchronous device read, stores
 * the parsed number, signals initialization and, on client devices, attaches change handlers. The
 * handler for the actual variable parses the pushed value, while the handler shared by the two
 * target variables issues a new read. In this class, that target handler also marks the feature
 * initialized and raises OnFeatureInitialized each time a response arrives.
 */
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Feature;
using SOLRELIO.Util;
using System;
using System.Linq;

namespace SOLRELIO.DTM5700FFBL
{
    class MeterVerificationBlockStatusFeature : FeatureBase
    {

        /// <summary>
        /// Holds the mode bit set, not a feature object, despite its name. It is 0 until parsed,
        /// and 0 again after a failed parse.
        /// </summary>
        int _MeterVerificationBlockStatusFeature;
        public MeterVerificationBlockStatusFeature(string name, string value, IDeviceBase device, ILogger logger)
            : base(name, device, logger)
        {
        }


        /// <summary>
        /// A null device ends the call with no read and no initialization event.
        /// </summary>
        public override void Read()
        {
            if (_Device == null)
            {
                return;
            }
            ItemCollection items = new ItemCollection();
            items.Add(new Item("MV_TB_blk_actual"));
            _Device.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = SOLRELIO.Core.Priorities.Local }, items, readResponse =>
            {
                // If the reply lacks a usable value, the feature is still reported initialized,
                // but the status is not changed and no handlers are attached.
                if (readResponse == null || readResponse.ResultCollection == null || !readResponse.ResultCollection.Contains("MV_TB_blk_actual") ||   readResponse.ResultCollection["MV_TB_blk_actual"].Value == null)
                {
                    _IsInitialized = true;
                    OnFeatureInitialized(_Name);
                    return;
                }

                // Parsing goes through ToString. A value of "16" stores 16, matching the manual
                // check. Unparsable text stores 0.
                bool validParse = int.TryParse(readResponse.ResultCollection["MV_TB_blk_actual"].Value.ToString(), out _MeterVerificationBlockStatusFeature);

                if (!validParse)
                {
                    _Log.Error("TotalizerInventoryBlockStatusFeature:: InitializeFeature:Failed to parse the response value");
                }

                // Initialization is signalled before handlers are attached, so early queries see
                // only the value read here.
                _IsInitialized = true;
                OnFeatureInitialized(_Name);

                // Handlers are attached only for client devices. Each repeated Read on such a
                // device attaches them again.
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

            // When the actual variable already holds a value, that value replaces the status from
            // the read before the change handler is added.
            IVariable MVTBContainer = (_Device as SOLRELIO.Device.IClientDevice).GetOrCreateVariable("MV_TB_blk_actual");
            if (MVTBContainer != null)
            {
                if (MVTBContainer.Value != null)
                {
                    bool validParse = int.TryParse(MVTBContainer.Value.ToString(), out _MeterVerificationBlockStatusFeature);

                    if (!validParse)
                    {
                        _Log.Error("TotalizerInventoryBlockStatusFeature::InitializeFeature:Failed to parse the response value");
                    }
                }

                MVTBContainer.ValueChanged += MVTBContainerTBContainer_ValueChanged;
            }

            // Both MV_TB_blk_target and rb_mode_blk_target route to
            // MVTargetContainer_ValueChanged, which fetches the actual value instead of using the
            // target value.
            IVariable MVTargetContainer = (_Device as SOLRELIO.Device.IClientDevice).GetOrCreateVariable("MV_TB_blk_target");
            if (MVTargetContainer != null)
            {
                MVTargetContainer.ValueChanged += MVTargetContainer_ValueChanged;
            }
            IVariable rBModeBlkTarget = (_Device as SOLRELIO.Device.IClientDevice).GetOrCreateVariable("rb_mode_blk_target");
            if (rBModeBlkTarget != null)
            {
                rBModeBlkTarget.ValueChanged += MVTargetContainer_ValueChanged;
            }

        }

        /// <summary>
        /// Issues a fresh device read each time a target value changes.
        /// </summary>
        private void MVTargetContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            ItemCollection items = new ItemCollection();
            items.Add(new Item("MV_TB_blk_actual"));
            _Device.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = SOLRELIO.Core.Priorities.Local }, items, readResponse =>
            {                
                // Runs before the reply is checked, so every response to a target change,
                // including an empty one, raises OnFeatureInitialized again.
                _IsInitialized = true;
                OnFeatureInitialized(_Name);
                if (readResponse == null || readResponse.ResultCollection == null || !readResponse.ResultCollection.Contains("MV_TB_blk_actual") ||   readResponse.ResultCollection["MV_TB_blk_actual"].Value == null)
                {
                    return;
                }

                // For example, "4" stores 4, which satisfies IsMVTBCASCADE. An unparsable reply
                // resets the status to 0.
                bool validParse = int.TryParse(readResponse.ResultCollection["MV_TB_blk_actual"].Value.ToString(), out _MeterVerificationBlockStatusFeature);

                if (!validParse)
                {
                    _Log.Error("TotalizerInventoryBlockStatusFeature::InitializeFeature:Failed to parse the response value");
                }


            });
        }

        /// <summary>
        /// Updates the status from the pushed actual value without a device read, ignoring null
        /// args or a null value.
        /// </summary>
        private void MVTBContainerTBContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                bool validParse = int.TryParse(args.Value.ToString(), out _MeterVerificationBlockStatusFeature);

                if (!validParse)
                {
                    _Log.Error("TotalizerInventoryBlockStatusFeature::InitializeFeature:Failed to parse the response value");
                }
            }
        }

        /// <summary>
        /// Each name maps to one mask: DTM5700FFConstants.ModeAuto, 4, 16 or
        /// DTM5700FFConstants.ModeOOS. The name matches only if every bit of its mask is set.
        /// Status 20 satisfies both the 4 and 16 checks. A false answer for any reason is logged as
        /// an error with the status value.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            if (name == "IsMVTBAUTO" && (_MeterVerificationBlockStatusFeature & DTM5700FFConstants.ModeAuto) == DTM5700FFConstants.ModeAuto)
            {
                return true;
            }

            if (name == "IsMVTBCASCADE" && (_MeterVerificationBlockStatusFeature & 4) == 4)
            {
                return true;
            }

            if (name == "IsMVTBMANUAL" && (_MeterVerificationBlockStatusFeature & 16) == 16)
            {
                return true;
            }

            if (name == "IsMVTBOOS" && (_MeterVerificationBlockStatusFeature & DTM5700FFConstants.ModeOOS) == DTM5700FFConstants.ModeOOS)
            {
                return true;
            }
            _Log.Error(string.Format("TotalizerInventoryBlockStatusFeature::Read: Failed to set Block Mode Status.Value is: {0}", _MeterVerificationBlockStatusFeature));
            return false;
        }
    }
}
