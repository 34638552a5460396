/*
 * Tracks a transducer block's mode by keeping the integer read from the device item
 * APM_transducer_block_actual and answering mode queries as bit tests on it. Read starts a
 * low-priority asynchronous read. Its callback stores the parsed value, marks the feature
 * initialized and, for client devices, calls InitializeFeatureVariables to subscribe to variable
 * changes. After that the stored integer is refreshed in two ways: a change of the actual-mode
 * variable delivers the new value directly, while a change of either target-mode variable triggers
 * a fresh read of the actual item.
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
    /// Class APMBlockStatusFeature
    /// </summary>
    internal class APMBlockStatusFeature : FeatureBase
    {
        /// <summary>
        /// Last parsed actual-mode value, tested as a bit mask. It starts at 0, and every failed
        /// int.TryParse also resets it to 0, so all mode queries then return false.
        /// </summary>
        private int _APMBlockStatusFeature;

        /// <summary>
        /// COnstructor for the APMBlockStatusFeature class
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="device"></param>
        /// <param name="logger"></param>
        public APMBlockStatusFeature(string name, string value, IDeviceBase device, ILogger logger)
        : base(name, device, logger)
        {            
        }

        /// <summary>
        /// Function to Refresh the APM Block Status
        /// </summary>
        public override void Read()
        {
            if (_Device == null)
            {
                return;
            }
            var itemCollection = new ItemCollection { new Item("APM_transducer_block_actual") };

            _Device.ReadAsync(new OperationContext { Priority = SOLRELIO.Core.Priorities.Low }, itemCollection, readResponse =>
            {
                // A missing response, result collection, item or value still sets _IsInitialized
                // and raises the initialized event. It returns before any variables are subscribed
                // and leaves the stored value unchanged.
                if (readResponse == null || readResponse.ResultCollection == null ||
                    (!readResponse.ResultCollection.Contains("APM_transducer_block_actual") || readResponse.ResultCollection["APM_transducer_block_actual"].Value == null))
                {
                    _IsInitialized = true;
                    OnFeatureInitialized(_Name);
                    return;
                }

                // The value is parsed from its string form, so a result of 20 or "20" both give
                // 20. Text that is not an integer only produces a log entry and leaves the field
                // at 0.
                var parsed = int.TryParse(readResponse.ResultCollection["APM_transducer_block_actual"].Value.ToString(),out _APMBlockStatusFeature);
                if (!parsed)
                {
                    _Log.Error("APMBlockStatusFeature:: InitializeFeature:Failed to parse the response value", default(LogType));
                }

                _IsInitialized = true;
                OnFeatureInitialized(_Name);

                // Subscriptions need GetOrCreateVariable, which only IClientDevice offers, so
                // other devices keep the value from this single read.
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
            // The cast does not yield null here because the only caller runs after checking that
            // _Device is IClientDevice.
            IVariable pmBlockStatusContainer = (_Device as IClientDevice).GetOrCreateVariable("APM_transducer_block_actual");
            if (pmBlockStatusContainer != null)
            {
                // If the variable already holds a value, it replaces the one taken from Read's
                // response. With no value, the response's result stays.
                if (pmBlockStatusContainer.Value != null)
                {
                    var parsed = int.TryParse(pmBlockStatusContainer.Value.ToString(), out _APMBlockStatusFeature);
                    if (!parsed)
                    {
                        _Log.Error("APMBlockStatusFeature::InitializeFeature:Failed to parse the response value",
                            default(LogType));
                    }
                }
                pmBlockStatusContainer.ValueChanged += APMTBContainer_ValueChanged;
            }

            // A change of the block's target mode does not carry the new actual mode, so its
            // handler reads the actual item again rather than using the event value.
            IVariable pmTargetContainer1 = (_Device as IClientDevice).GetOrCreateVariable("APM_transducer_blk_target");
            if (pmTargetContainer1 != null)
            {
                pmTargetContainer1.ValueChanged += APMTargetContainer_ValueChanged;
            }

            IVariable pmTargetContainer2 = (_Device as IClientDevice).GetOrCreateVariable("rb_mode_blk_target");
            if (pmTargetContainer2 != null)
            {
                pmTargetContainer2.ValueChanged += APMTargetContainer_ValueChanged;
            }
        }

        /// <summary>
        /// Event Handler when the Value of the Target i.e APM_transducer_blk_target gets changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void APMTargetContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            var itemCollection = new ItemCollection { new Item("APM_transducer_block_actual") };

            // Unlike Read, a missing or empty response here is dropped silently, the previous
            // value is kept, and initialization state is not touched.
            _Device.ReadAsync(new OperationContext { Priority = SOLRELIO.Core.Priorities.Low }, itemCollection, readResponse =>
            {
                if (readResponse == null || readResponse.ResultCollection == null ||
                    (!readResponse.ResultCollection.Contains("APM_transducer_block_actual") || readResponse.ResultCollection["APM_transducer_block_actual"].Value == null))
                {
                    return;
                }

                var parsed = int.TryParse(readResponse.ResultCollection["APM_transducer_block_actual"].Value.ToString(), out _APMBlockStatusFeature);
                if (!parsed)
                {
                    _Log.Error("APMBlockStatusFeature::InitializeFeature:Failed to parse the response value", default(LogType));
                }
            });
        }

        /// <summary>
        /// Funtion to acquire the periodic polling value of the APM transducer block container
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void APMTBContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                var parsed = int.TryParse(args.Value.ToString(), out _APMBlockStatusFeature);
                if (!parsed)
                {
                    _Log.Error("APMBlockStatusFeature::InitializeFeature:Failed to parse the response value",
                        default(LogType));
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
            // A name passes only when every bit of its mask is set in the stored value. For
            // example, with 20 both the 4 and the 16 masks match, so IsAPMTBCASCADE and
            // IsAPMTBMANUAL are true at the same time.
            if ((name == "IsAPMTBAUTO") && ((_APMBlockStatusFeature & DTM5700FFConstants.ModeAuto) == DTM5700FFConstants.ModeAuto))
            {
                return true;
            }
            if ((name == "IsAPMTBCASCADE") && ((_APMBlockStatusFeature & 4) == 4))
            {
                return true;
            }
            if ((name == "IsAPMTBMANUAL") && ((_APMBlockStatusFeature & 16) == 16))
            {
                return true;
            }
            if ((name == "IsAPMTBOOS") && ((_APMBlockStatusFeature & DTM5700FFConstants.ModeOOS) == DTM5700FFConstants.ModeOOS))
            {
                return true;
            }
            // Reached both for a known name whose bits are clear and for any unrecognised name, so
            // every false result is logged as an error together with the current value.
            _Log.Error(string.Format("APMBlockStatusFeature::Read: Failed to set Block Mode Status. Value is: {0}",_APMBlockStatusFeature), default(LogType));
            return false;
        }
    }
}
