/*
 * Tracks the device item "CM_MODE" as a 16-bit number and answers whether one of eight named flags
 * matches it. Read starts a low-priority asynchronous read of that item. Its callback parses the
 * result into _CMValue, marks the feature initialized and raises the initialized notification. For
 * client devices it then subscribes to the live variable, so later changes keep _CMValue current.
 * IsFeatureEnabled compares _CMValue with a fixed number from 1 to 8 for each flag name.
 */
using System;
using System.Linq;
using SOLRELIO.Device;
using SOLRELIO.Util;
using SOLRELIO.Delegates;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Feature;
using System.Threading;

namespace SOLRELIO.DTM5700FFBL
{
    public class DisplayVariablesFeature : FeatureBase
    {
       
        /// <summary>
        /// Written by the read callback, the variable's initial value and the change handler, and
        /// read by IsFeatureEnabled. It starts at 0, which matches no flag.
        /// </summary>
        ushort _CMValue;

        public DisplayVariablesFeature(string name, string value, IDeviceBase device, ILogger logger) : base(name, device, logger)
        {
            
        }

        /// <summary>
        /// Reads the feature data.
        /// </summary>
        public override void Read()
        {
            // Without a device no read is issued, so the feature is never marked initialized and
            // the initialized notification is not raised.
            if (_Device == null)
            {
                _Log.Error("DisplayVariablesFeature :: Read() : Verification value is Null", LogType.ExceptionLog);
                return;
            }

            ItemCollection analogOutputMeasurementsItemCollection = new ItemCollection();
            analogOutputMeasurementsItemCollection.Add(new Item("CM_MODE"));

            // Read returns at once. _IsInitialized and the notification are set later, inside this
            // callback.
            _Device.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = SOLRELIO.Core.Priorities.Low },
                                      analogOutputMeasurementsItemCollection,
                                        delegate(ReadResponse readResponse)
                                        {
                                            // A missing or null CM_MODE still marks the feature
                                            // initialized and raises the notification, but
                                            // _CMValue keeps its previous value.
                                            if (readResponse == null || readResponse.ResultCollection == null
                                                || !readResponse.ResultCollection.Contains("CM_MODE")
                                                || readResponse.ResultCollection["CM_MODE"].Value == null)
                                            {
                                                _IsInitialized = true;
                                                base.OnFeatureInitialized(_Name);
                                                _Log.Error("DisplayVariablesFeature :: Read() : Verification value is Null", LogType.ExceptionLog);
                                                return;
                                            }
                                            // UInt16.TryParse writes 0 to _CMValue when it fails.
                                            // A reply of "3" stores 3, while "abc" or "-1" store
                                            // 0, so every flag then reports false.
                                            if(!UInt16.TryParse(readResponse.ResultCollection["CM_MODE"].Value.ToString(), out _CMValue))
                                            {
                                                _Log.Error("DisplayVariablesFeature::InitializeFeature:Failed to parse the  Write Lock Enabled response value", LogType.ExceptionLog);
                                            }
                                            // Initialization is reported even after a parse
                                            // failure. The feature is marked initialized before
                                            // the variable subscription is set up.
                                            _IsInitialized = true;
                                            base.OnFeatureInitialized(_Name);
                                            // Only client devices get live updates. Other devices
                                            // keep the single value from this read.
                                            if (_Device is SOLRELIO.Device.IClientDevice)
                                            {
                                                InitializeFeatureVariables();
                                            }
                            
                                        });
        }

        /// <summary>
        /// Initializes the Feature Real time variables, assigns event handlers.
        /// </summary>
        void InitializeFeatureVariables()
        {
            if (_Device == null)
            {
                _Log.Error("DisplayVariablesFeature :: InitializeFeatureVariables() : Verification value is Null", LogType.ExceptionLog);
                return;
            }
            // The cast relies on the caller, Read, having already checked that the device is an
            // IClientDevice.
            IVariable cmValueContainer = (_Device as SOLRELIO.Device.IClientDevice).GetOrCreateVariable("CM_MODE");
            if (cmValueContainer != null)
            {   
                // The variable's current value, if it has one, replaces the value from the read
                // reply. A value that fails to parse resets _CMValue to 0.
                if(cmValueContainer.Value != null)
                {
                    if (!UInt16.TryParse(cmValueContainer.Value.ToString(), out _CMValue))
                    {
                        _Log.Error("DisplayVariablesFeature::InitializeFeature:Failed to parse the Write Lock Enabled response value", LogType.ExceptionLog);
                    }
                }
                // Each call adds one more subscription, so every later change of CM_MODE runs the
                // handler below.
                cmValueContainer.ValueChanged += new ValueChangedDelegate(cmValueContainer_ValueChanged); 
              
            }
        }

        /// <summary>
        /// Handles the ValueChanged event of the real time variable.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="SOLRELIO.Data.ValueChangedEventArgs"/> instance containing the event data.</param>
        void cmValueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // A null event argument or null value leaves _CMValue unchanged. An unparsable value
            // resets it to 0.
            if (args != null && args.Value != null)
            {
                if (!UInt16.TryParse(args.Value.ToString(), out _CMValue))
                {
                    _Log.Error("DisplayVariablesFeature::InitializeFeature:Failed to parse the Write Lock Enabled response value", LogType.ExceptionLog);
                }
            }
            
        }
        
        /// <summary>
        /// Determines whether a given feature is enabled.
        /// </summary>
        /// <param name="name">The name of feature.</param>
        /// <returns>true if feature is enabled, otherwise false</returns>
        public override bool IsFeatureEnabled(string name)
        {
            bool isEnabled = false;
            // With no device the answer is false, whatever value is stored.
            if (_Device == null)
            {
                _Log.Error("DisplayVariablesFeature :: IsFeatureEnabled() : Verification value is Null", LogType.ExceptionLog);
                return false;
            }
            // Each name matches exactly one value. For example, _CMValue 4 makes only
            // "IsCMValMassConcenSG" true. A value of 0 or above 8, or any unknown name, gives
            // false.
            switch (name)
            {
                case "IsCMValDensityAtRef":
                    if (_CMValue == 1)
                        isEnabled = true;
                    else
                        isEnabled = false;
                    break;     
                case "IsCMValSpecificGravity":
                    if (_CMValue == 2)
                        isEnabled = true;
                    else
                        isEnabled = false;
                    break;     
                case "IsCMValMassConcDens":
                    if (_CMValue == 3)
                        isEnabled = true;
                    else
                        isEnabled = false;
                    break;     
                case "IsCMValMassConcenSG":
                    if (_CMValue == 4)
                        isEnabled = true;
                    else
                        isEnabled = false;
                    break;     
                case "IsCMValVolConDens":
                    if (_CMValue == 5)
                        isEnabled = true;
                    else
                        isEnabled = false;
                    break;     
                case "IsCMValVolConSG":
                    if (_CMValue == 6)
                        isEnabled = true;
                    else
                        isEnabled = false;
                    break;     
                case "IsCMValConcDens":
                    if (_CMValue == 7)
                        isEnabled = true;
                    else
                        isEnabled = false;
                    break;     
                case "IsCMValConcSG":
                    if (_CMValue == 8)
                        isEnabled = true;
                    else
                        isEnabled = false;
                    break;     
                default:
                    isEnabled = false;
                    break;
            }

            return isEnabled;
        }
    }
}
