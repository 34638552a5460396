/*
 * Reads single bits out of a packed process value returned by one device command. Read creates one
 * result per requested name, runs ExecuteCommand once so the inherited Unpack fills the response
 * parameters, and then answers each name from those parameters. A name whose parameter carries a
 * ProcessItemName is a bit item: its process item is bit-reversed by GetReverseData and one bit is
 * picked by Position, while any other name returns its own reversed value as a decimal string.
 * GetReverseData reads _ProcessItemLength, so that field is set just before each call.
 */
using System;
using System.Collections;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.FoundationFieldbus
{
    public class BitIndexReadCommand : FFCommand
    {
        /// <summary>
        /// Width of the current process item in bits (Length bytes times 8); it sizes the buffer in
        /// GetReverseData and the shift in Read.
        /// </summary>
        private int _ProcessItemLength;
        private string _ProcessItemValue = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="BitIndexReadCommand"/> class.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="tag">The command definition.</param>
        /// <param name="config">The config.</param>
        /// <param name="logger">The logger.</param>
        public BitIndexReadCommand(IDataSource dataSource, FFCommandDefinition tag,
            FFConfiguration config, ILogger logger)
            : base(dataSource, tag, config, logger)
        {
            // Response parameters come from the configuration for this command's name and are
            // filled by Unpack during ExecuteCommand; Read looks items up here by name.
            _Responses = GetResponseParameterCollection();
        }

        /// <summary>
        /// Reads the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">The items to read.</param>
        /// <param name="values">The values.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead,
            out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode statusCode = StatusCode.Good;

            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            foreach (Item item in itemsToRead)
            {
                // Results are created in request order before the device call, so every requested
                // name has an entry even if decoding stops early.
                ItemValueResult itemToReturn = new ItemValueResult(new ItemIdentifier(item.Name));
                values.Add(itemToReturn);
            }

            // One device transaction serves all items, and its status is the status given to every
            // decoded result.
            statusCode = ExecuteCommand(context);

            foreach (ItemValueResult valueResult in values)
            {
                IParameter parameter = null;
                _ProcessItemValue = string.Empty;

                if (itemsToRead.Contains(valueResult.Name))
                {
                    // A bit item and the process item it names are both entries in the response
                    // collection, so both lookups use the same list.
                    IParameter param = _Responses.Find(x => x.Name == valueResult.Name);

                    if (!string.IsNullOrEmpty(param.ProcessItemName))
                    {
                        parameter = _Responses.Find(x => x.Name == param.ProcessItemName) as FFParameter;

                        // The reversed process value is cached in the field; it is emptied for
                        // every result, so each bit item is decoded from its own process item.
                        if (string.IsNullOrEmpty(_ProcessItemValue))
                        {
                            // Example: a 2-byte process item gives 16 bits, so GetReverseData
                            // keeps two bytes and the shift below counts from bit 15.
                            _ProcessItemLength = (parameter.Length * 8);
                            _ProcessItemValue = GetReverseData(parameter.Value);
                        }

                        long val;

                        bool bResult = long.TryParse(_ProcessItemValue, out val);

                        if (!bResult)
                        {
                            _Log.Error("BitIndexReadCommand::Read:Failed to parse the ProcessItem value",LogType.FileOnly);
                            // GetReverseData returns an empty string on null or non-numeric input,
                            // and that ends Read here; results not yet reached keep the state they
                            // were created with.
                            return statusCode;
                        }

                        // Reversal maps original bit p to bit (width-1-p), so this shift recovers
                        // original bit Position. Example: width 8, process value 5 (0b101)
                        // reverses to 160; Position 2 shifts by 5, giving 5, and 5 & 1 = 1.
                        long result = (val >> (_ProcessItemLength - param.Position - 1)) & 0x1;

                        // Bool items get true for 1 and false for 0; every other data type keeps
                        // the long 0 or 1.
                        if (param.DataType == "Bool")
                        {
                            param.Value = (result == 0 ? false : true);
                            valueResult.Value = param.Value;
                            valueResult.StatusCode = statusCode;
                        }
                        else
                        {
                            param.Value = result;
                            valueResult.Value = param.Value;
                            valueResult.StatusCode = statusCode;
                        }
                    }
                    else
                    {
                        // A plain process item is returned whole, as the decimal string of its
                        // reversed value.
                        if (string.IsNullOrEmpty(_ProcessItemValue))
                        {
                            _ProcessItemLength = (param.Length * 8);
                            _ProcessItemValue = GetReverseData(param.Value);
                        }

                        valueResult.Value = _ProcessItemValue;
                        valueResult.StatusCode = statusCode;
                    }
                }
            }

            return statusCode;
        }

        /// <summary>
        /// Gets the reverse data.
        /// </summary>
        /// <param name="value">Data Buffer.</param>
        /// <returns></returns>
        private string GetReverseData(object value)
        {
            string result = string.Empty;
            UInt32 data = 0;

            // Null and non-numeric input both yield an empty string, which Read then fails to
            // parse.
            if (value == null)
            {
                _Log.Error("BitIndexReadCommand::GetReverseData:Failed to parse the result value",LogType.FileOnly);
                return result;
            }

            // Parsing as UInt32 accepts only non-negative values up to 4294967295.
            bool bResult = UInt32.TryParse(value.ToString(), out data);

            if (!bResult)
            {
                _Log.Error("BitIndexReadCommand::GetReverseData:Failed to parse the result value",LogType.FileOnly);
                return result;
            }

            // Only the first Length bytes are kept; BitConverter.GetBytes uses machine byte order,
            // so on a little-endian machine these are the low-order bytes.
            int length = (_ProcessItemLength / 8);

            byte[] buffer = new byte[length];
            byte[] readValue = BitConverter.GetBytes(data);
            Array.Copy(readValue, buffer, length);

            // BitArray numbers bits from the least significant bit of byte 0 upward; the loop
            // writes them back in the opposite order, reversing the whole buffer bit by bit rather
            // than byte by byte. Example: one byte 0x01 becomes 0x80, and two bytes holding 0x0001
            // become 0x8000.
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

            // The reversed bytes are read back as a byte, a UInt16 or a UInt32 according to the
            // width, and returned as a decimal string.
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

        /// <summary>
        /// Writing is not supported by this command.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToWrite">The items to write.</param>
        /// <param name="results">The results.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writing is not supported by this command.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemToWrite">The item to write.</param>
        /// <param name="result">The result.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            throw new NotSupportedException();
        }
    }
}
