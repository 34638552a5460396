using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.Network
{
    /// <summary>
    /// Reads device items, and sends device commands over the communication channel.
    /// </summary>
    public interface IDataSource
    {
        StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo);

        /// <summary>Reads one item.</summary>
        StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult value, out DiagnosticInfo diagnosticInfo);

        /// <summary>Sends the query; the result completes when its reply arrives.</summary>
        AsyncQueryResult ExecuteCommand(ChannelQuery query);
    }
}
