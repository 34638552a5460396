/*
 * Keeps the measurement transducer block's actual mode as an integer and reports which mode bits
 * are set. Read requests "measurement_tb_mode_blk_actual" with local priority, parses the reply
 * into the field, marks the feature initialized, then, for client devices only, hooks change
 * events. The actual variable updates the field from its event value, and the two target variables
 * cause a new asynchronous read of the actual value. All paths write the same field that
 * IsFeatureEnabled tests, so the most recent writer wins.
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
    class MeasurementBlockStatusFeature:FeatureBase
    {
        /// <summary>
        /// Mode bit set shared by the read callbacks, the event handlers and IsFeatureEnabled. A
        /// failed int.TryParse sets it to 0.
        /// </summary>
        int _MeasurementTBBlockStatus;
        public MeasurementBlockStatusFeature(string name, string value, IDeviceBase device, ILogger logger)
            : base(name, device, logger)
        {
        }

        /// <summary>
        /// Without a device nothing is read and the initialization event is never raised.
        /// </summary>
        public override void Read() 
        {
           if (_Device == null)
            {
                return;
            }
            ItemCollection items = new ItemCollection();
            items.Add(new Item("measurement_tb_mode_blk_actual"));
            _Device.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = SOLRELIO.Core.Priorities.Local }, items, readResponse =>
            {
                // An absent or null actual value still completes initialization but skips parsing
                // and skips all subscriptions, so the status stays unchanged and is not kept
                // current.
                if (readResponse == null || readResponse.ResultCollection == null || !readResponse.ResultCollection.Contains("measurement_tb_mode_blk_actual") ||  readResponse.ResultCollection["measurement_tb_mode_blk_actual"].Value == null)
                {
                    _IsInitialized = true;
                    OnFeatureInitialized(_Name);
                    return;
                }                

                // For example, a reply of "4" stores 4, which satisfies the cascade check. A reply
                // such as "abc" stores 0.
                bool validParse = int.TryParse(readResponse.ResultCollection["measurement_tb_mode_blk_actual"].Value.ToString(), out _MeasurementTBBlockStatus);

                if (!validParse)
                {
                    _Log.Error("MeasurementBlockStatusFeature::InitializeFeature:Failed to parse the Core device Type response value");
                }

                // The initialization event fires before InitializeFeatureVariables runs, so
                // listeners may query the status before change tracking is in place.
                _IsInitialized = true;
                OnFeatureInitialized(_Name);

                // The cast to IClientDevice inside InitializeFeatureVariables relies on this
                // check. Repeated Read calls on a client device add the handlers again.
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

            // GetOrCreateVariable returns the device's variable for this name. Its cached value,
            // when present, overwrites the status just read.
            IVariable measurementTBContainer = (_Device as SOLRELIO.Device.IClientDevice).GetOrCreateVariable("measurement_tb_mode_blk_actual");
            if (measurementTBContainer != null)
            {
                if (measurementTBContainer.Value != null)
                {

                    bool validParse = int.TryParse(measurementTBContainer.Value.ToString(), out _MeasurementTBBlockStatus);

                    if (!validParse)
                    {
                        _Log.Error("MeasurementBlockStatusFeature::InitializeFeature:Failed to parse the Core device Type response value");
                    }
                }
                measurementTBContainer.ValueChanged += measurementTBContainer_ValueChanged;
            }

            // The target variable here is named "measurementTB_mode_blk_target". Together with
            // rb_mode_blk_target, it shares the handler that re-reads the actual mode.
            IVariable measurementTargetContainer = (_Device as SOLRELIO.Device.IClientDevice).GetOrCreateVariable("measurementTB_mode_blk_target");
            if (measurementTargetContainer != null)
            {
                measurementTargetContainer.ValueChanged += measurementTargetContainer_ValueChanged;
            }

            IVariable rBModeBlkTarget = (_Device as SOLRELIO.Device.IClientDevice).GetOrCreateVariable("rb_mode_blk_target");

            if (rBModeBlkTarget != null)
            {
                rBModeBlkTarget.ValueChanged += measurementTargetContainer_ValueChanged;
            }
        }

        /// <summary>
        /// A target write says what mode was requested, not what the block reached, so the actual
        /// value is fetched again. A missing or null reply leaves the status as it was.
        /// </summary>
        void measurementTargetContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            ItemCollection items = new ItemCollection();
            items.Add(new Item("measurement_tb_mode_blk_actual"));
            _Device.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = SOLRELIO.Core.Priorities.Local }, items, readResponse =>
            {
                if (readResponse == null || readResponse.ResultCollection == null || !readResponse.ResultCollection.Contains("measurement_tb_mode_blk_actual") ||  readResponse.ResultCollection["measurement_tb_mode_blk_actual"].Value == null)
                {
                    return;
                }

                bool validParse = int.TryParse(readResponse.ResultCollection["measurement_tb_mode_blk_actual"].Value.ToString(), out _MeasurementTBBlockStatus);

                if (!validParse)
                {
                    _Log.Error("MeasurementBlockStatusFeature::InitializeFeature:Failed to parse the Core device Type response value");
                }

            });
        }
        /// <summary>
        /// Parses the actual value carried by the event itself. Null args or a null value are
        /// ignored.
        /// </summary>
        void measurementTBContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if ( args != null && args.Value != null)
            {
                bool validParse = int.TryParse(args.Value.ToString(), out _MeasurementTBBlockStatus);

                if (!validParse)
                {
                    _Log.Error("MeasurementBlockStatusFeature::InitializeFeature:Failed to parse the Core device Type response value");
                }
            }
        }

        /// <summary>
        /// Returns true only when the name matches and all bits of its mask are set. Status 16
        /// gives true for IsMeasurementTBMANUAL and false for IsMeasurementTBCASCADE. Any false
        /// result writes an error log entry containing the current status.
        /// </summary>
        public override bool IsFeatureEnabled(string name)
        {

            if (name == "IsMeasurementTBAUTO" && (_MeasurementTBBlockStatus & DTM5700FFConstants.ModeAuto) == DTM5700FFConstants.ModeAuto)
            {
                return true;
            }

            if (name == "IsMeasurementTBCASCADE" && (_MeasurementTBBlockStatus & 4) == 4)
            {
                return true;
            }

            if (name == "IsMeasurementTBMANUAL" && (_MeasurementTBBlockStatus & 16) == 16)
            {
                return true;
            }

            if (name == "IsMeasurementTBOOS" && (_MeasurementTBBlockStatus & DTM5700FFConstants.ModeOOS) == DTM5700FFConstants.ModeOOS)
            {
                return true;
            }
            _Log.Error(string.Format("MeasurementBlockStatusFeature::Read: Failed to set Block Mode Status. Value is: {0}", _MeasurementTBBlockStatus));
            return false;
        }
        
    }
}
