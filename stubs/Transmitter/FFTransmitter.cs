// Stands in for the device: a Foundation Fieldbus Coriolis flow transmitter behind the frame's
// communication channel. It keeps the raw bytes of each parameter record, keyed by FF index and
// subIndex, stores the records written to it and answers reads with them. A licence key written to
// it is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Jigfdt.Fdt100;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.Util;

namespace Transmitter
{
    public class FFTransmitter : IFdtCommunication
    {
        private readonly Dictionary<int, byte[]> _Records = new Dictionary<int, byte[]>();
        private readonly Dictionary<string, FFParamDefinition> _Parameters = new Dictionary<string, FFParamDefinition>();
        private readonly Dictionary<string, int> _ParameterKeys = new Dictionary<string, int>();
        private readonly HashSet<int> _ModeBlocks = new HashSet<int>();
        private readonly HashSet<int> _LicenceKeys = new HashSet<int>();
        private readonly ILogger _Log;

        /// <summary>
        /// Lays out a record for each index/subIndex of the FF configuration, sized to hold the
        /// parameters of every command on it, and fills in the parameters' value attributes.
        /// </summary>
        public FFTransmitter(string configurationPath, ILogger logger)
        {
            _Log = logger;
            var configuration = new Configuration(new TypeLoader(null, logger), logger);
            Section commands = configuration.Load(configurationPath) ? configuration.GetSection("commandSection") : null;
            if (commands == null)
            {
                return;
            }
            foreach (FFCommandDefinition command in commands.Children.OfType<FFCommandDefinition>())
            {
                // Transaction > Reply / Request > parameters; bit views lie inside their process item.
                var parameters = command.Children.SelectMany(t => t.Children).SelectMany(r => r.Children)
                    .OfType<FFParamDefinition>().Where(p => string.IsNullOrEmpty(p.ProcessItemName));
                foreach (FFParamDefinition parameter in parameters)
                {
                    int key = Key(command.Index, command.SubIndex);
                    byte[] record;
                    _Records.TryGetValue(key, out record);
                    record = record ?? new byte[0];
                    if (record.Length < parameter.Position + parameter.Length)
                    {
                        Array.Resize(ref record, parameter.Position + parameter.Length);
                    }
                    _Parameters[parameter.Name] = parameter;
                    _ParameterKeys[parameter.Name] = key;
                    if (parameter.Group == "LICENSE_KEY")
                    {
                        _LicenceKeys.Add(key);
                    }
                    if (parameter.Group == "MODE_BLK")
                    {
                        _ModeBlocks.Add(command.Index);
                    }
                    if (parameter.Value != null)
                    {
                        // FFParameter reads a VisibleString but does not pack one; its bytes are those of a String.
                        string dataType = parameter.DataType == "VisibleString" ? "String" : parameter.DataType;
                        byte[] data = new FFParameter(parameter.Name, dataType, parameter.Length, logger) { Value = parameter.Value }.Pack();
                        Array.Copy(data, 0, record, parameter.Position, parameter.Length);
                    }
                    _Records[key] = record;
                }
            }
        }

        /// <summary>
        /// Takes an FFFrame request: a frame with data after its header writes the record, one
        /// without reads it. The reply (no bytes for a write, the record for a read, null for an
        /// index the device does not have) comes back on a pool thread.
        /// </summary>
        public bool TransactionRequest(string invokeId, byte[] request, IFdtCommunicationEvents callback)
        {
            if (request == null || request.Length < 8 || callback == null)
            {
                return false;
            }
            FFFrame frame = FFFrame.Unpack(request);
            byte[] reply;
            lock (_Records)
            {
                int key = Key(frame.Index, frame.SubIndex);
                _Records.TryGetValue(key, out reply);
                // A licence key is refused: this stand-in licenses nothing.
                if (_LicenceKeys.Contains(key))
                {
                    reply = null;
                }
                if (reply != null && frame.Data != null)
                {
                    _Records[key] = frame.Data;
                    reply = new byte[0];
                    // A block's actual mode (subIndex 2 of its MODE_BLK) follows the target mode written to it.
                    if (frame.SubIndex == 1 && _ModeBlocks.Contains(frame.Index))
                    {
                        _Records[Key(frame.Index, 2)] = frame.Data;
                    }
                }
            }
            if (reply == null)
            {
                _Log.Error(string.Format("FFTransmitter::TransactionRequest: No parameter at index {0} subIndex {1}", frame.Index, frame.SubIndex), LogType.FileOnly);
            }
            byte[] response = reply == null ? null : (byte[])reply.Clone();
            ThreadPool.QueueUserWorkItem(state => callback.OnTransactionResponse(invokeId, response));
            return true;
        }

        /// <summary>Sets the raw bytes of a record directly, as the device's firmware would.</summary>
        public void Store(int index, int subIndex, byte[] data)
        {
            lock (_Records)
            {
                _Records[Key(index, subIndex)] = data;
            }
        }

        /// <summary>Sets a parameter, named as in the FF configuration, as the device's firmware would.</summary>
        public void SetValue(string parameterName, string value)
        {
            FFParamDefinition parameter = _Parameters[parameterName];
            byte[] data = new FFParameter(parameter.Name, parameter.DataType, parameter.Length, _Log) { Value = value }.Pack();
            lock (_Records)
            {
                Array.Copy(data, 0, _Records[_ParameterKeys[parameterName]], parameter.Position, parameter.Length);
            }
        }

                private static int Key(int index, int subIndex)
        {
            return (index << 8) | subIndex;
        }
    }
}
