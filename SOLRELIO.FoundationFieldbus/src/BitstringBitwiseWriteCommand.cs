/*
 * Sets or clears single bits of process items: for each bit item written, it reads the current
 * value of its process item from the data source, applies the bit to it, and keeps the combined
 * unsigned value in a map keyed by process item name. A second pass copies values into the request
 * parameters, bit-reversing whole process items through GetReverseData, and removes the bit-level
 * parameters from _Requests. Request parameters that no written item touches are read from the
 * device in one batch, and then the base command is executed. _ProcessItemLength is shared state
 * and must hold the parameter's bit width before each GetReverseData call.
 */
namespace SOLRELIO.FoundationFieldbus
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using SOLRELIO.Common;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.Util;

    /// <summary>
    /// Represents the command that writes single bits of a bitstring process item.
    /// </summary>
    public class BitstringBitwiseWriteCommand : FFCommand
    {
        #region Fields

        /// <summary>
        /// Used for name lookups; bit parameters stay in this collection even after they are
        /// removed from _Requests.
        /// </summary>
        RequestParameterCollection _RequestParamater;
        /// <summary>
        /// Bit width (bytes times 8) of the item GetReverseData is about to reverse; set just
        /// before each call.
        /// </summary>
        int _ProcessItemLength = 0;

        #endregion

        #region Ctor

        public BitstringBitwiseWriteCommand(
            SOLRELIO.Network.IDataSource dataSource, FFCommandDefinition tag, FFConfiguration config, ILogger logger)
            : base(dataSource, tag, config, logger)
        {
            // Both collections are filled by the same call: _Requests is the one trimmed below,
            // while _RequestParamater keeps every parameter for lookups.
            _Requests=GetRequestParameterCollection();
            _RequestParamater = GetRequestParameterCollection();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Writes the specified <paramref name="itemsToWrite"/> 
        /// using the specified <paramref name="context"/>.
        /// Combines the bit values into their process items, 
        /// reads the missing values from the device, 
        /// executes the command and returns its status code.
        /// </summary>        
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            // Validates the arguments.
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode statusCode = StatusCode.Good;

            // Initializes the variables
            resultCollection = new ItemResultCollection();
            // Maps a process item name to its value with all bits written so far applied, so
            // several bits of one item are combined into one value.
            Dictionary<string, object> bitParamValue = new Dictionary<string, object>();
            diagnosticInfo = null;

            //step1: combine the bit parameter to main process item and get the request parameters
            foreach (ItemValue item in itemsToWrite)
            {
                IParameter parameter = null;

                ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
                resultCollection.Add(result);

                // A bit item names its process item in ProcessItemName; an item without one is a
                // whole process item and is skipped in this pass.
                IParameter bitParam = _RequestParamater.Find(x => x.Name == item.Name);
                if (false == string.IsNullOrEmpty(bitParam.ProcessItemName))
                {
                    parameter = _RequestParamater.Find(x => x.Name == bitParam.ProcessItemName) as FFParameter;
                    if (null != parameter)
                    {
                        // The first bit of a process item starts from the device's current value;
                        // later bits of the same item start from the value already stored in the
                        // map.
                        if (false == bitParamValue.ContainsKey(parameter.Name))
                        {
                            ItemValueResultCollection resultValues = null;
                            DiagnosticInfoCollection diagnostics = null;
                            ItemCollection readTag = new ItemCollection();
                            readTag.Add(new Item(parameter.Name));
                            // Reads only this process item, using the caller's context.
                            statusCode = _DataSource.Read(context, readTag, out resultValues, out diagnostics);
                            // If this read fails, the write stops and returns the read status.
                            if (false == StatusCode.IsGood(statusCode))
                            {
                                return statusCode;
                            }

                            // If the read result does not contain the process item, nothing is
                            // stored and this bit's change is not recorded.
                            if (resultValues.Contains(parameter.Name))
                            {
                                _ProcessItemLength = parameter.Length * 8;

                                // C# masks the shift count of a uint to its low five bits, so
                                // positions 0 to 31 select distinct bits.
                                UInt32 mask = 1u << bitParam.Position;
                                // Any nonzero value sets the bit and zero clears it. Example:
                                // current value 5 (101b), position 1 set gives 5 | 2 = 7; a later
                                // bit at position 0 cleared gives 7 & ~1 = 6.
                                if (Convert.ToInt16(item.Value) == 0)
                                {
                                    bitParamValue.Add(parameter.Name, Convert.ToUInt32(resultValues[parameter.Name].Value) & (~mask));
                                }
                                else
                                {
                                    bitParamValue.Add(parameter.Name, Convert.ToUInt32(resultValues[parameter.Name].Value) | mask);
                                }
                            }
                        }
                        else
                        {
                            // Same set-or-clear rule as above, applied to the combined value
                            // already in the map.
                            UInt32 mask = 1u << bitParam.Position;
                            if (Convert.ToInt16(item.Value) == 0)
                            {
                                bitParamValue[parameter.Name] = Convert.ToUInt32(bitParamValue[parameter.Name]) & (~mask);
                            }
                            else
                            {
                                bitParamValue[parameter.Name] = Convert.ToUInt32(bitParamValue[parameter.Name]) | mask;
                            }
                        }
                    }
                }
            }

            // Collects the parameters whose values must come from the device because no written
            // item and no combined value covers them.
            ItemCollection tagsToRead = new ItemCollection();
            foreach (IParameter param in _RequestParamater)
            {
                ItemValue valueToWrite = null;
                IParameter parameter = _RequestParamater.Find(x => x.Name == param.Name);
                if (itemsToWrite.Contains(param.Name))
                {
                    valueToWrite = itemsToWrite[param.Name];

                    // A whole process item written directly is bit-reversed over its own width and
                    // stored as a long.
                    if (string.IsNullOrEmpty(param.ProcessItemName))
                    {
                        this._ProcessItemLength = parameter.Length * 8;
                        string decodeValue= this.GetReverseData(valueToWrite.Value);
                        long value=0;
                        long.TryParse(decodeValue.ToString(), out value);
                        parameter.Value = value;
                    }
                    else
                    {
                        // A written bit item keeps the raw value it was given.
                        parameter.Value = valueToWrite.Value;
                    }
                }
                else
                {
                    Item tagToRead = new Item(new ItemIdentifier(param.Name));
                    // Parameters with neither a combined value nor a pending read are queued once
                    // for the batch read.
                    if (false == bitParamValue.ContainsKey(param.Name) && false == tagsToRead.Contains(tagToRead))
                    {
                        tagsToRead.Add(tagToRead);
                    }
                    else
                    {
                        // A process item changed through its bits receives the combined value; it
                        // is reversed only when it is itself a whole process item, as it is when
                        // it has no ProcessItemName.
                        parameter.Value = bitParamValue[param.Name];
                        this._ProcessItemLength = parameter.Length * 8;
                        if (true == string.IsNullOrEmpty(parameter.ProcessItemName))
                        {
                            object value = this.GetReverseData(parameter.Value);
                            parameter.Value = value;
                        }                        
                    }
                }

                // Bit-level parameters leave _Requests, so only the process items remain in it.
                if (false == string.IsNullOrEmpty(param.ProcessItemName))
                {
                    _Requests.Remove(param);
                }
            }

            #region Read Old Values on device

            // A failed batch read returns its status without executing the command; on success,
            // each remaining request parameter found in the results takes its current device
            // value.
            if (tagsToRead.Count > 0)
            {
                ItemValueResultCollection resultValues = null;
                DiagnosticInfoCollection diagnostics = null;
                statusCode = _DataSource.Read(context, tagsToRead, out resultValues, out diagnostics);
                if (StatusCode.IsGood(statusCode))
                {
                    foreach (IParameter param in _Requests)
                    {
                        if (true == resultValues.Contains(param.Name))
                        {
                            param.Value = resultValues[param.Name].Value;
                        }
                    }
                }
                else
                {
                    return statusCode;
                }
            }

            #endregion

            // Executes the commands
            statusCode = base.ExecuteCommand(context);

            // Returns the status code.
            return statusCode;
        }

        /// <summary>
        /// Wraps the item in a collection and delegates the write. The item's result and the
        /// status are those of the collection write; diagnosticInfo stays a new empty object.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            ItemValueCollection items = new ItemValueCollection();
            items.Add(itemToWrite);

            StatusCode statusCode = StatusCode.Good;

            result =new ItemResult();
            diagnosticInfo = new DiagnosticInfo();

            ItemResultCollection results = new ItemResultCollection();
            DiagnosticInfoCollection diagnosticInfos = new DiagnosticInfoCollection();
            statusCode = this.Write(context, items, out results, out diagnosticInfos);

            // With one item written, the loop leaves result as that item's result; if the results
            // are empty it stays the new ItemResult.
            foreach (ItemResult itemResult in results)
            {
                result = itemResult;
            }

            return statusCode;
        }

        #endregion

        /// <summary>
        /// Reverses the bit order of a value across _ProcessItemLength bits and returns the
        /// reversed value as a decimal string.
        /// </summary>
        private string GetReverseData(object value)
        {
            string decodeValue = string.Empty;

            ulong result;
            // On a failed parse the error is logged and result stays 0, so the method goes on and
            // returns the reversal of zero.
            bool success = ulong.TryParse(value.ToString(), out result);
            if (false == success)
            {
                _Log.Error("BitIndexReadCommand::GetReverseData:Failed to parse the result value", LogType.FileOnly);
            }

            // Keeps only the low numBytes bytes of the 8-byte representation.
            int numBytes = this._ProcessItemLength / 8;

            byte[] bytes = new byte[numBytes];
            byte[] data = BitConverter.GetBytes(result);
            Array.Copy(data, bytes, numBytes);

            BitArray bits = new BitArray(bytes);
            BitArray reversedArray = new BitArray(bits.Length);
            int cnt = bits.Length;
            // Mirrors the bit order: bit i moves to index cnt - i - 1. Example, one byte: value 1
            // (bit 0) becomes bit 7, byte 0x80, returned as "128".
            for (int i = cnt - 1; i >= 0; i--)
            {
                reversedArray[cnt - i - 1] = bits[i];
            }

            int byteSize = Math.Abs(reversedArray.Count / 8);
            var bytesReversed = new byte[byteSize];
            reversedArray.CopyTo(bytesReversed, 0);

            // A 1-byte item is read back as a byte and a 2-byte item as a UInt16; every other
            // length is read back as a UInt32. Example, two bytes on a little-endian host: value 1
            // becomes bytes 00 80, read back as 32768.
            decodeValue = numBytes == 1 ? bytesReversed[0].ToString() : numBytes == 2 ? BitConverter.ToUInt16(bytesReversed, 0).ToString() : BitConverter.ToUInt32(bytesReversed, 0).ToString();

            return decodeValue;
        }
    }
}
