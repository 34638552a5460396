/*
 * Follows the totalizer inventory transducer block's actual mode from "tot_inv_TB_blk_actual" and
 * exposes its mode bits through IsFeatureEnabled. Read does a single asynchronous device read,
 * stores the parsed integer, raises the initialization event and, on client devices, subscribes to
 * the actual variable and two target variables. Changes to the actual variable are parsed as they
 * arrive, while target changes start another device read of the actual value. All of these write
 * one integer field, so IsFeatureEnabled sees whichever update finished last.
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
    class TotalizerInventoryBlockStatusFeature : FeatureBase
    {

        /// <summary>
        /// Mode bit set shared by every callback and handler. It is 0 before the first successful
        /// parse and after any failed one.
        /// </summary>
        int TotalizerInventoryBlockStatus;
        public TotalizerInventoryBlockStatusFeature(string name, string value, IDeviceBase device, ILogger logger)
            : base(name, device, logger)
        {
        }


        /// <summary>
        /// Nothing happens without a device, including no OnFeatureInitialized call.
        /// </summary>
        public override void Read()
        {
            if (_Device == null)
            {
                return;
            }
            ItemCollection items = new ItemCollection();
            items.Add(new Item("tot_inv_TB_blk_actual"));
            _Device.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = SOLRELIO.Core.Priorities.Local }, items, readResponse =>
            {
                // A missing result, missing key or null value still completes initialization, but
                // it leaves the status unchanged and attaches no handlers.
                if (readResponse == null || readResponse.ResultCollection == null || !readResponse.ResultCollection.Contains("tot_inv_TB_blk_actual") || readResponse.ResultCollection["tot_inv_TB_blk_actual"].Value == null)
                {
                    _IsInitialized = true;
                    OnFeatureInitialized(_Name);
                    return;
                }

                // The response value is converted with ToString before parsing. "20" stores 20,
                // setting the bits worth 16 and 4. Non-numeric text stores 0.
                bool validParse = int.TryParse(readResponse.ResultCollection["tot_inv_TB_blk_actual"].Value.ToString(), out TotalizerInventoryBlockStatus);

                if (!validParse)
                {
                    _Log.Error("TotalizerInventoryBlockStatusFeature:: InitializeFeature:Failed to parse the response value");
                }

                // Listeners are told of initialization before the change handlers below are
                // attached.
                _IsInitialized = true;
                OnFeatureInitialized(_Name);

                // InitializeFeatureVariables casts to IClientDevice, which this check guarantees.
                // Each further Read on a client device subscribes the handlers again.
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

            // A cached value on the actual variable overrides the status from the read, then the
            // handler is attached so later pushes keep it current.
            IVariable totalizerInventoryTBContainer = (_Device as SOLRELIO.Device.IClientDevice).GetOrCreateVariable("tot_inv_TB_blk_actual");
            if (totalizerInventoryTBContainer != null)
            {
                if (totalizerInventoryTBContainer.Value != null)
                {
                    bool validParse = int.TryParse(totalizerInventoryTBContainer.Value.ToString(), out TotalizerInventoryBlockStatus);

                    if (!validParse)
                    {
                        _Log.Error("TotalizerInventoryBlockStatusFeature::InitializeFeature:Failed to parse the response value");
                    }
                }

                totalizerInventoryTBContainer.ValueChanged += TotalizerTBContainer_ValueChanged;
            }

            // The target variable is named "TOT_INV_CON_mode_blk_target". It and
            // rb_mode_blk_target share the handler that re-reads the actual mode.
            IVariable totalizerTargetContainer = (_Device as SOLRELIO.Device.IClientDevice).GetOrCreateVariable("TOT_INV_CON_mode_blk_target");

            if (totalizerTargetContainer != null)
            {
                totalizerTargetContainer.ValueChanged += TotalizerTargetContainer_ValueChanged;
            }
            IVariable rBModeBlkTarget = (_Device as SOLRELIO.Device.IClientDevice).GetOrCreateVariable("rb_mode_blk_target");
            if (rBModeBlkTarget != null)
            {
                rBModeBlkTarget.ValueChanged += TotalizerTargetContainer_ValueChanged;
            }

        }

        /// <summary>
        /// A target change only requests a mode, so the block's actual mode is read back from the
        /// device. An empty or null reply keeps the previous status.
        /// </summary>
        private void TotalizerTargetContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            ItemCollection items = new ItemCollection();
            items.Add(new Item("tot_inv_TB_blk_actual"));
            _Device.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = SOLRELIO.Core.Priorities.Local }, items, readResponse =>
            {
                if (readResponse == null || readResponse.ResultCollection == null || !readResponse.ResultCollection.Contains("tot_inv_TB_blk_actual") || readResponse.ResultCollection["tot_inv_TB_blk_actual"].Value == null)
                {
                    return;
                }

                // For example, "16" stores 16, so IsTotalizerInventoryTBMANUAL becomes true.
                // Unparsable text sets 0.
                bool validParse = int.TryParse(readResponse.ResultCollection["tot_inv_TB_blk_actual"].Value.ToString(), out TotalizerInventoryBlockStatus);

                if (!validParse)
                {
                    _Log.Error("TotalizerInventoryBlockStatusFeature::InitializeFeature:Failed to parse the response value");
                }
            });
        }

        /// <summary>
        /// Uses the value carried by the change event directly. Null args or a null value leave the
        /// status as it was.
        /// </summary>
        private void TotalizerTBContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if ( args != null && args.Value != null)
            {
                bool validParse = int.TryParse(args.Value.ToString(), out TotalizerInventoryBlockStatus);

                if (!validParse)
                {
                    _Log.Error("TotalizerInventoryBlockStatusFeature::InitializeFeature:Failed to parse the response value");
                }
            }
        }

        /// <summary>
        /// Tests the mask belonging to the given name: the auto and out-of-service masks from
        /// DTM5700FFConstants, or the literals 4 and 16. With status 4, only the 4 check can
        /// succeed among the literal masks. Unknown names and unset bits both fall through to an
        /// error log and return false.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {
            if (name == "IsTotalizerInventoryTBAUTO" && (TotalizerInventoryBlockStatus & DTM5700FFConstants.ModeAuto) == DTM5700FFConstants.ModeAuto)
            {
                return true;
            }

            if (name == "IsTotalizerInventoryTBCASCADE" && (TotalizerInventoryBlockStatus & 4) == 4)
            {
                return true;
            }

            if (name == "IsTotalizerInventoryTBMANUAL" && (TotalizerInventoryBlockStatus & 16) == 16)
            {
                return true;
            }

            if (name == "IsTotalizerInventoryTBOOS" && (TotalizerInventoryBlockStatus & DTM5700FFConstants.ModeOOS) == DTM5700FFConstants.ModeOOS)
            {
                return true;
            }
            _Log.Error(string.Format("TotalizerInventoryBlockStatusFeature::Read: Failed to set Block Mode Status. Value is: {0}", TotalizerInventoryBlockStatus));
            return false;
        }
    }
}
