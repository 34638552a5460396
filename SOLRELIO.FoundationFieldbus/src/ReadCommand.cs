/*
 * Serves reads for a fieldbus command: each call runs the command, matches requested item names
 * against response parameters built at construction, applies any scaling, and returns the values;
 * writes are rejected.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.FoundationFieldbus
{
    public class ReadCommand : FFCommand
    {
        #region Constructors
        public ReadCommand(IDataSource dataSource, FFCommandDefinition tag, FFConfiguration config, ILogger logger)
            : base(dataSource, tag, config, logger)
        {
            // Built once here and shared by every Read call, which looks items up in it by name.
            _Responses = GetResponseParameterCollection();
        }

        #endregion

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode code = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            //execute the command
            code = ExecuteCommand(context);

            //convert the results to an ItemResultCollection
            foreach (Item item in itemsToRead)
            {
                IParameter param = _Responses.Find(x => x.Name == item.Name);
                // Unmatched items are skipped silently, so fewer results than requested may come
                // back.
                if (param != null)
                {
                    // The scaled value replaces the parameter's own value, not only the result's.
                    param.Value = (IsParameterHasScalingFactor(param)) ? CalculateScalingFactor(param) : param.Value;
                    ItemValueResult result = new ItemValueResult();
                    result.Name = param.Name;
                    result.Value = param.Value;
                    result.StatusCode = code;
                    values.Add(result);
                }
            }
            
            //return the status code
            return code;
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            // Both Write overloads throw, leaving this command read-only.
            throw new NotSupportedException();
        }

        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            throw new NotSupportedException();
        }
    }
}
