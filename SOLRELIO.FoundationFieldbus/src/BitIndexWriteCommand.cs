/*
 * Sets or clears single bits inside packed process values and sends them in one device command.
 * For each written bit item, Write reads the current process value through the data source once,
 * then applies that bit and any later bits for the same process item to a copy cached in a
 * dictionary. A second pass over all request parameters fills whole values: written items and
 * modified process items are bit-reversed by GetReverseData, untouched ones are read back from the
 * device, and bit items are dropped from _Requests. ExecuteCommand then packs _Requests and sends
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.FoundationFieldbus
{
    public class BitIndexWriteCommand : FFCommand
    {
        /// <summary>
        /// A separate collection from _Requests, used for lookups by name; _Requests loses its bit
        /// items during Write, and removing them does not change this list.
        /// </summary>
        private RequestParameterCollection _RequestParamater;
        /// <summary>
        /// Width in bits of the process item being handled; set before each GetReverseData call,
        /// which reads it to size its buffer.
        /// </summary>
        private int _ProcessItemLength;

        /// <summary>
        /// Initializes a new instance of the <see cref="BitIndexWriteCommand"/> class.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="tag">The command definition.</param>
        /// <param name="config">The config.</param>
        /// <param name="logger">The logger.</param>
        public BitIndexWriteCommand(IDataSource dataSource, FFCommandDefinition tag,
            FFConfiguration config, ILogger logger)
            : base(dataSource, tag, config, logger)
        {
            // Both collections are built from the configuration for this command: _Requests is
            // what Pack turns into the frame, and _RequestParamater stays complete for lookups.
            _Requests = GetRequestParameterCollection();
            _RequestParamater = GetRequestParameterCollection();
        }

        /// <summary>
        /// Reading is not supported by this command.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">The items to read.</param>
        /// <param name="values">The values.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToWrite">The items to write.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode result = StatusCode.Good;
            resultCollection = new ItemResultCollection();

            // Keyed by process item name, it holds the process value with every written bit
            // applied so far, so several bits of one process item read the device only once and
            // are combined.
            Dictionary<string, object> processItemValue = new Dictionary<string, object>();
            diagnosticInfo = null;

            foreach (ItemValue item in itemsToWrite)
            {
                IParameter parameter = null;

                ItemResult resultItem = new ItemResult(new ItemIdentifier(item.Name));
                resultCollection.Add(resultItem);

                IParameter param = _RequestParamater.Find(x => x.Name == item.Name);

                // Only bit items, which name a process item, are handled in this first pass;
                // whole-value items wait for the second loop.
                if (!string.IsNullOrEmpty(param.ProcessItemName))
                {
                    parameter = _RequestParamater.Find(x => x.Name == param.ProcessItemName) as FFParameter;

                    if (parameter != null)
                    {
                        if (!processItemValue.ContainsKey(parameter.Name))
                        {
                            ItemValueResultCollection values = null;
                            DiagnosticInfoCollection diagnostics = null;

                            ItemCollection itemCollection = new ItemCollection();
                            itemCollection.Add(new Item(parameter.Name));

                            // The current process value is read so that bits not being written
                            // keep their device state.
                            result = _DataSource.Read(context, itemCollection, out values, out diagnostics);

                            if (!StatusCode.IsGood(result))
                            {
                                // A failed read stops Write before anything is sent;
                                // resultCollection then holds only the results created so far.
                                return result;
                            }

                            if (values.Contains(parameter.Name))
                            {
                                _ProcessItemLength = (parameter.Length * 8);
                                long val = 0;
                                // A value that does not parse leaves val at 0.
                                long.TryParse((values[parameter.Name].Value).ToString(), out val);
                                // Bits are counted from the most significant end of the width,
                                // matching the reversal GetReverseData applies later. Example: for
                                // a 1-byte item, Position 0 gives position 7.
                                int position = _ProcessItemLength - 1 - param.Position;

                                int itemValue = Convert.ToInt16(item.Value);

                                // Only a value of 1 sets the bit; 0 or any other value clears it.
                                // Example: val 0, position 7 and value 1 give 128; val 255,
                                // position 7 and value 0 give 127.
                                if (itemValue == 0x1)
                                {
                                    val |= (Convert.ToInt64(itemValue) << position);
                                    processItemValue[parameter.Name] = val;
                                }
                                else
                                {
                                    val &= ~(Convert.ToInt32(0x1 << position));
                                    processItemValue[parameter.Name] = val;
                                }
                            }
                        }
                        else
                        {
                            // A later bit for a process item already in the dictionary builds on
                            // the cached value instead of reading the device again.
                            long val = Convert.ToInt64(processItemValue[parameter.Name]);
                            int position = (parameter.Length * 8) - 1 - param.Position;

                            int itemValue = Convert.ToInt16(item.Value);

                            if (itemValue == 0x1)
                            {
                                val |= (Convert.ToInt64(itemValue) << position);
                                processItemValue[parameter.Name] = val;
                            }
                            else
                            {
                                val &= ~(Convert.ToInt32(0x1 << position));
                                processItemValue[parameter.Name] = val;
                            }

                        }
                    }
                }
            }

            ItemCollection readItemCollection = new ItemCollection();


            // Second pass over every request parameter, including unwritten ones, so the frame
            // carries a full value for each.
            foreach (IParameter param in _RequestParamater)
            {
                ItemValue valueToWrite = null;

                IParameter parameter = _RequestParamater.Find(x => x.Name == param.Name);

                if (itemsToWrite.Contains(param.Name))
                {
                    valueToWrite = itemsToWrite[param.Name];

                    // A written whole item is bit-reversed before packing; an empty result from
                    // the reversal leaves outValue at 0. Example: width 8, written value 1 becomes
                    // 128.
                    if (string.IsNullOrEmpty(param.ProcessItemName))
                    {
                        _ProcessItemLength = (parameter.Length * 8);
                        object data = GetReverseData(valueToWrite.Value);
                        long outValue = 0;

                        long.TryParse(data.ToString(), out outValue);

                        parameter.Value = outValue;
                    }
                    else
                    {
                        // A bit item just holds the written value; it is removed from _Requests
                        // below and is not packed.
                        parameter.Value = valueToWrite.Value;
                    }
                }
                else
                {
                    Item item = new Item(new ItemIdentifier(param.Name));

                    // An unwritten parameter that got no value from the bit pass is queued once
                    // for a device read.
                    if (!(processItemValue.ContainsKey(param.Name)) && !(readItemCollection.Contains(item)))
                    {
                        readItemCollection.Add(item);
                    }
                    else
                    {
                        // A process item changed in the first pass takes the combined value, which
                        // is reversed back here. Example: a cached 128 for a 1-byte item becomes
                        // 1.
                        parameter.Value = processItemValue[param.Name];

                        if (string.IsNullOrEmpty(parameter.ProcessItemName))
                        {
                            _ProcessItemLength = (parameter.Length * 8);
                            object data = GetReverseData(parameter.Value);
                            parameter.Value = data;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(param.ProcessItemName))
                {
                    // With bit items removed, _Requests holds the parameters that occupy bytes in
                    // the frame, and Pack sizes the buffer from their lengths.
                    _Requests.Remove(param);
                }


            }

            //In case of all Specific Bit Index then we will do Read to set the other input parameters state.
            if (readItemCollection.Count > 0)
            {
                ItemValueResultCollection readDataResults = null;
                DiagnosticInfoCollection diagnostics = null;

                // One read fetches all untouched parameters; their values are copied onto matching
                // _Requests entries as read, without reversal.
                result = _DataSource.Read(context, readItemCollection, out readDataResults, out diagnostics);

                if (StatusCode.IsGood(result))
                {
                    foreach (IParameter param in _Requests)
                    {
                        if (readDataResults.Contains(param.Name))
                        {
                            param.Value = readDataResults[param.Name].Value;
                        }
                    }
                }
                else
                {
                    // On a failed read nothing is sent.
                    return result;
                }
            }

            // The returned status is the device response status from ExecuteCommand; the entries
            // in resultCollection are not given statuses here.
            result = ExecuteCommand(context);
            return result;
        }

        /// <summary>
        /// Writes the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemToWrite">The item to write.</param>
        /// <param name="result">The result.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            // Wraps the single item in a collection and reuses the collection Write, so the same
            // read-modify-write steps apply.
            ItemValueCollection values = new ItemValueCollection();
            values.Add(itemToWrite);

            StatusCode statusCode = StatusCode.Good;

            result = new ItemResult();
            diagnosticInfo = new DiagnosticInfo();

            ItemResultCollection results = new ItemResultCollection();
            DiagnosticInfoCollection diagnosticsCollection = new DiagnosticInfoCollection();

            // The per-item result is taken from the collection write, and its status is returned.
            statusCode = Write(context, values, out results, out diagnosticsCollection);

            // With one item written, the loop leaves result as that item's result; diagnosticInfo
            // stays the new empty instance.
            foreach (ItemResult itemResult in results)
            {
                result = itemResult;
            }

            return statusCode;
        }

        /// <summary>
        /// Gets the reverse data.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private string GetReverseData(object value)
        {
            // Same bit reversal as in the read command: keeps the low Length bytes of the UInt32,
            // reverses all their bits together and returns the value as a decimal string;
            // non-numeric input gives an empty string.
            string result = string.Empty;
            UInt32 data = 0;

            bool bResult = UInt32.TryParse(value.ToString(), out data);

            if (!bResult)
            {
                _Log.Error("BitIndexReadCommand::GetReverseData:Failed to parse the result value",LogType.FileOnly);
                return result;
            }

            // _ProcessItemLength must be set by the caller first. Example: width 16 keeps two
            // bytes, and 1 is returned as 32768.
            int length = (_ProcessItemLength / 8);

            byte[] buffer = new byte[length];
            byte[] readValue = BitConverter.GetBytes(data);
            Array.Copy(readValue, buffer, length);

            BitArray sourceBits = new BitArray(buffer);
            BitArray destBits = new BitArray(sourceBits.Length);

            int count = sourceBits.Length;

            for (int i = count - 1; i >= 0; i--)
            {
                destBits[count - i - 1] = sourceBits[i];
            }

            int destCount = Math.Abs(destBits.Count / 8);
            byte[] readBuffer = new byte[destCount];
            destBits.CopyTo(readBuffer, 0);

            if (length == 1)
            {
                result = readBuffer[0].ToString();
            }
            else if (length == 2)
            {
                result = BitConverter.ToUInt16(readBuffer, 0).ToString();
            }
            else
            {
                result = BitConverter.ToUInt32(readBuffer, 0).ToString();
            }

            return result;
        }
    }
}
