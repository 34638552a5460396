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
    /// Represents the command that reads single bits of a bitstring process item.
    /// </summary>
    public class BitstringBitwiseReadCommand : FFCommand
    {
        #region Ctor

        /// <summary>
        /// These fields outlive a single Read call, so a decoded process item value stays cached
        /// until the field is emptied again.
        /// </summary>
        int _ProcessItemLength = 0;
        string _ProcessItemValue = string.Empty;

        public BitstringBitwiseReadCommand(
            SOLRELIO.Network.IDataSource dataSource, FFCommandDefinition tag, FFConfiguration config, ILogger logger)
            : base(dataSource, tag, config, logger)
        {
            // The response parameter collection is fetched once, at construction, and reused by
            // every Read.
            _Responses=GetResponseParameterCollection();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the specified <paramref name="itemsToRead"/> 
        /// using the specified <paramref name="context"/>.
        /// Executes the command and adds the resulting values 
        /// to the specified <paramref name="values"/>, 
        /// and returns the status code of the execution.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            // Validates the arguments.
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            // Initialize the variables
            StatusCode statusCode = StatusCode.Good;

            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            // Initialize the value results
            ItemValueResult itemValueResult;
            foreach (Item item in itemsToRead)
            {
                // One result is created for each requested name before the command runs. Each
                // result is filled in only after execution.
                itemValueResult = new ItemValueResult(new ItemIdentifier(item.Name));
                values.Add(itemValueResult);
            }

            // Executes the blocks
            statusCode = base.ExecuteCommand(context);

            //Compute the process value resulted from the command execution
            foreach (ItemValueResult valueResult in values)
            {
                IParameter parameter = null;
                _ProcessItemValue = string.Empty;

                if (true == itemsToRead.Contains(valueResult.Name))
                {
                    IParameter bitParam = _Responses.Find(x => x.Name == valueResult.Name);
                    // A parameter with a ProcessItemName is a single bit inside that process item.
                    // A parameter without one is itself a whole process item.
                    if (false == string.IsNullOrEmpty(bitParam.ProcessItemName))
                    {
                        parameter = _Responses.Find(x => x.Name == bitParam.ProcessItemName) as FFParameter;

                        // The process item is decoded only while the cached string is empty. The
                        // cached string is emptied for every result, so each bit item is decoded afresh.
                        if (true == string.IsNullOrEmpty(_ProcessItemValue))
                        {
                            _ProcessItemLength = parameter.Length * 8;
                            _ProcessItemValue = this.GetReverseData(parameter.Value);
                        }

                        long result;
                        bool success = long.TryParse(_ProcessItemValue, out result);

                        if (false == success)
                        {
                            _Log.Error("BitStringBitwiseReadCommand::Read:Failed to parse the ProcessItem value",LogType.FileOnly);
                            // Returns early with the execution status. This result and any later
                            // results keep no value.
                            return statusCode;
                        }

                        // Keeps only the low 32 bits before the bit mask is applied.
                        result = result & 0xffffffff;
                        // The bit is masked in place, not shifted down. For example, position 3
                        // gives 8 when the bit is set and 0 when it is clear.
                        result &= 1 << bitParam.Position;

                        if (bitParam.DataType == "Bool")
                        {
                            // For Bool items, any nonzero masked value reads as true.
                            bitParam.Value = result == 0 ? false : true;

                            valueResult.Value = bitParam.Value;
                            valueResult.StatusCode = statusCode;
                        }
                        else
                        {
                            bitParam.Value = result;

                            valueResult.Value = bitParam.Value;
                            valueResult.StatusCode = statusCode;
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(_ProcessItemValue))
                        {
                            _ProcessItemLength = bitParam.Length * 8;
                            _ProcessItemValue = this.GetReverseData(bitParam.Value);
                        }

                        // A whole process item is returned as the bit-reversed decimal string, not
                        // as a number.
                        valueResult.Value = _ProcessItemValue;
                        valueResult.StatusCode = statusCode;
                    }
                }
            }

            return statusCode;
        }

        #endregion

        /// <summary>
        /// Reverses the bit order across the item's _ProcessItemLength bits and returns the result
        /// as a decimal string. For a 2-byte item, 1 becomes 32768. A null value gives an empty
        /// string.
        /// </summary>
        string GetReverseData(object value)
        {
            string decodeValue=string.Empty;

            if(null == value)
            {
                _Log.Error("BitIndexReadCommand::GetReverseData:Failed to parse the result value",LogType.FileOnly);
                return decodeValue;
            }

            ulong result;
            // When parsing fails, result is 0, so the reversed form of zero is still returned.
            bool success = ulong.TryParse(value.ToString(), out result);
            if (false == success)
            {
                _Log.Error("BitIndexReadCommand::GetReverseData:Failed to parse the result value", LogType.FileOnly);
            }

            int numBytes=this._ProcessItemLength/8;

            byte[] bytes = new byte[numBytes];
            byte[] data = BitConverter.GetBytes(result);
            // On a little-endian host, this keeps the low-order numBytes bytes of the value.
            Array.Copy(data, bytes, numBytes);

            BitArray bits = new BitArray(bytes);
            BitArray reversedArray = new BitArray(bits.Length);
            int cnt = bits.Length;
            for (int i = cnt - 1; i >= 0; i--)
            {
                reversedArray[cnt - i - 1] = bits[i];
            }

            int byteSize = Math.Abs(reversedArray.Count / 8);
            var bytesReversed = new byte[byteSize];
            reversedArray.CopyTo(bytesReversed, 0);

            // A 1-byte item is read back as a byte, a 2-byte item as a UInt16; every other length is read back as a UInt32.
            decodeValue=numBytes == 1 ? bytesReversed[0].ToString() : numBytes == 2 ? BitConverter.ToUInt16(bytesReversed, 0).ToString() : BitConverter.ToUInt32(bytesReversed, 0).ToString();

            return decodeValue;
        }
    }
}
