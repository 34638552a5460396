using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Data;
using System.Threading;

namespace SOLRELIO.FoundationFieldbus
{
    /// <summary>
    /// FFCommand
    /// </summary>
    public abstract class FFCommand : Command
    {
        #region Constants

        /// <summary>
        /// Upper bound in milliseconds for one request/reply exchange; ExecuteCommand polls every
        /// 10 ms until the reply completes or this expires.
        /// </summary>
        private const int _TransactionTimeOut = 15000;

        #endregion

        #region Private Fields

        /// <summary>
        /// FF configuration
        /// </summary>
        protected FFConfiguration _Configuration;

        protected FFCommandDefinition _CommandDefinition;

        protected IDataSource _DataSource;

        #endregion

        #region Constructor

        /// <summary>
        /// Each argument is cast with "as", so a wrong concrete type leaves the field null and
        /// fails later at first use, not here.
        /// </summary>
        public FFCommand(IDataSource dataSource, CommandDefinition commandDefinition,
            Configuration.Configuration config, ILogger logger)
            : base(logger)
        {
            _Configuration = config as FFConfiguration;
            _DataSource = dataSource as FFDataSource;
            _CommandDefinition = commandDefinition as FFCommandDefinition;
        }

        #endregion

        #region Public Overridden Fields

        /// <summary>
        /// Sets the service during initialization.
        /// </summary>
        public override bool Initialize()
        {
            return true;
        }

        /// <summary>
        /// Executes the Command
        /// </summary>
        public StatusCode ExecuteCommand(OperationContext context)
        {
            StatusCode statusCode = StatusCode.Bad;
            //Packing the data to form Output buffer            
            FFFrame frame = new FFFrame(_CommandDefinition.Index, _CommandDefinition.SubIndex);
            // Request parameters are packed before the frame is built, so the frame payload
            // follows the order of _Requests.
            frame.Data = Pack();

            byte[] dataBuffer = frame.Pack();
            // A request that could not be packed is not sent.
            if (dataBuffer == null)
                return StatusCode.Bad;

            // Any Access value other than "read" (case-insensitive) is sent as a write request.
            ChannelQuery channelQuery = new ChannelQuery
                                            {
                                                Context = context,
                                                Data = dataBuffer,
                                                IsWriteRequest =
                                                _CommandDefinition.Access.ToLower().Equals("read")
                                                    ? false
                                                    : true
                                            };

            HiPerfTimer transactionTimer = new HiPerfTimer();
            transactionTimer.Start(_TransactionTimeOut);
            // The result is used without a null check, so the data source must return an
            // AsyncQueryResult, not null.
            AsyncQueryResult result = _DataSource.ExecuteCommand(channelQuery);

            // Busy-wait with a short sleep; the calling thread is blocked for up to the full
            // timeout.
            while (!result.IsCompleted && !transactionTimer.IsExpired)
            {
                Thread.Sleep(10);
            }

            // On timeout the reply data is cleared and the result marked complete, so a late reply
            // is treated as no data.
            if (transactionTimer.IsExpired)
            {
                if (result.Response != null)
                    result.Response.Data = null;
                result.IsCompleted = true;
            }

            // A missing response or status is always reported as Bad.
            if (result.Response == null ||
                result.Response.StatusCode == null)
            {
                statusCode = StatusCode.Bad;
                return statusCode;
            }
            else if (result.Response.Data == null)
            {
                //No response expected if the Data Byte Length is at most 8.
                if (dataBuffer.Length <= 8)
                {
                    statusCode = result.Response.StatusCode;
                    return statusCode;
                }
                else
                {
                    return StatusCode.Bad;
                }
            }
            else if (StatusCode.IsError(result.Response.StatusCode))
            {
                statusCode = result.Response.StatusCode;
                return statusCode;
            }
            else
            {
                // A good status with data that does not fit the response layout is reported as
                // status 5104.
                if (!Unpack(result.Response.Data))
                {
                    statusCode = (StatusCode)5104;
                    return statusCode;
                }
                else
                {
                    statusCode = result.Response.StatusCode;
                    return statusCode;
                }
            }
        }

        /// <summary>
        /// Write the data to the device. A command that cannot write throws NotSupportedException.
        /// </summary>
        /// <param name="context">Operation Context</param>
        /// <param name="itemsToWrite">item to write.</param>
        /// <returns></returns>
        public virtual StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            throw new NotSupportedException(GetType().Name + " does not write.");
        }

        /// <summary>
        /// Read the data from the device. A command that cannot read throws NotSupportedException.
        /// </summary>
        /// <param name="context">Operation Context</param>
        /// <param name="itemsToRead">item to Read.</param>
        /// <returns></returns>
        public virtual StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            throw new NotSupportedException(GetType().Name + " does not read.");
        }

        /// <summary>
        /// Writes the specified item to write.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemToWrite">The item to write.</param>
        /// <param name="result">The result.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public virtual StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            throw new NotSupportedException(GetType().Name + " does not write.");
        }

        /// <summary>
        /// Parse the data received from the device.
        /// </summary>
        /// <returns></returns>
        public virtual bool Unpack(byte[] dataBuffer)
        {
            // Fails when no response layout is configured or no data arrived.
            if (_Responses == null || dataBuffer == null)
            {
                _Log.Error("FFCommand :: Unpack : Unable to unpack the data buffer. Response is Null.", LogType.FileOnly);
                return false;
            }

            byte[] data;

            foreach (IParameter parameter in _Responses)
            {
                // Parameters with a ProcessItemName are bit views of another parameter and are not
                // copied from the buffer here.
                if (parameter != null && string.IsNullOrEmpty(parameter.ProcessItemName))
                {
                    data = new byte[parameter.Length];

                    // Stops at the first parameter that runs past the buffer end; parameters
                    // before it stay unpacked.
                    if (dataBuffer.Length < parameter.Length + parameter.Position)
                        return false;

                    Array.Copy(dataBuffer, parameter.Position, data, 0, parameter.Length);
                    parameter.Unpack(data);
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the response parameter collection.
        /// </summary>
        /// <returns></returns>
        protected ResponseParameterCollection GetResponseParameterCollection()
        {
            // Returns null rather than an empty collection when the configuration has no entry for
            // this command name.
            ResponseParameterCollection collection = new ResponseParameterCollection();
            List<IParameter> parameters = _Configuration.GetResponseCollection(_CommandDefinition.Name);

            if (parameters == null)
                return null;

            collection.AddRange(parameters);
            return collection;
        }

        /// <summary>
        /// Gets the request parameter collection.
        /// </summary>
        /// <returns></returns>
        protected RequestParameterCollection GetRequestParameterCollection()
        {
            RequestParameterCollection collection = new RequestParameterCollection();
            List<IParameter> parameters = _Configuration.GetRequestCollection(_CommandDefinition.Name);

            if (parameters == null)
                return null;

            collection.AddRange(parameters);
            return collection;
        }

        /// <summary>
        /// Pack the data to form Output buffer
        /// </summary>
        /// <returns></returns>
        public virtual byte[] Pack()
        {
            byte[] outBuffer = null;

            if (_Requests == null)
            {
                _Log.Error("FFCommand :: Pack : Unable to pack data. Profibus Request is Null", LogType.FileOnly);
                return outBuffer;
            }

            // Buffer size is the sum of all declared lengths, so each Pack result must supply at
            // least Length bytes.
            int outLength = _Requests.Sum(P => P.Length);

            outBuffer = new byte[outLength];
            int outIndx = 0;
            byte[] data;

            foreach (IParameter reqParameter in _Requests)
            {
                // A null entry writes nothing, leaving its share of the buffer (if any) as
                // trailing zeros.
                if (reqParameter != null)
                {
                    data = reqParameter.Pack();
                    if (data == null)
                        return null;
                    Array.Copy(data, 0, outBuffer, outIndx, reqParameter.Length);
                    outIndx += reqParameter.Length;
                }
            }

            return outBuffer;
        }

        /// <summary>
        /// Calculate the scaling factor
        /// </summary>
        /// <returns></returns>
        protected object CalculateScalingFactor(IParameter parameter)
        {
            // Returns null when scaling is not configured, a value fails to parse, or the
            // operation name is not one of the four listed.
            object result = null;

            if (parameter != null && !string.IsNullOrEmpty(parameter.ScalingFactor) &&
                !string.IsNullOrEmpty(parameter.Operation))
            {
                double value = 0;
                bool bResult = double.TryParse(parameter.Value.ToString(), out value);

                if (!bResult)
                {
                    _Log.Error(string.Format("FFCommand::CalculateScalingFactor:Failed to convert the parameter value for the parameter {0}", parameter.Name),LogType.FileOnly);
                    return result;
                }

                double scalingValue = 0;
                bResult = double.TryParse(parameter.ScalingFactor, out scalingValue);

                if (!bResult)
                {
                    _Log.Error(string.Format("FFCommand::CalculateScalingFactor:Failed to convert the scalingFactor for the parameter {0}", parameter.Name),LogType.FileOnly);
                    return result;
                }


                // The value is the left operand: Subtraction gives value minus factor, Division
                // gives value divided by factor.
                switch (parameter.Operation)
                {
                    case "Addition":
                        result = scalingValue + value;
                        break;
                    case "Subtraction":
                        result = value - scalingValue;
                        break;
                    case "Multiplication":
                        result = scalingValue * value;
                        break;
                    case "Division":
                        result = value / scalingValue;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether [is parameter has scaling factor] [the specified parameter].
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if [is parameter has scaling factor] [the specified parameter]; otherwise, <c>false</c>.
        /// </returns>
        protected bool IsParameterHasScalingFactor(IParameter parameter)
        {
            bool result = false;

            if (parameter != null && !string.IsNullOrEmpty(parameter.ScalingFactor))
            {
                result = true;
            }

            return result;
        }

        #endregion
    }
}
