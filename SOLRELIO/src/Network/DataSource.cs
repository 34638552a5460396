using System;
using System.Collections.Generic;
using System.Linq;
using Jigfdt.Fdt100;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Network
{
    /// <summary>
    /// Base of a protocol data source. It keeps the last good value of each item, sends command
    /// frames over the communication channel of the container, and completes each query's result
    /// when the channel delivers the reply.
    /// </summary>
    public abstract class DataSource : IDataSource, IFdtCommunicationEvents
    {
        protected ILogger _Log;
        protected ITypeLoader _TypeLoader;
        protected DataSourceDefinition _DataSourceDefinition;
        private readonly IDPIContainer _Container;
        private readonly Dictionary<string, object> _Cache = new Dictionary<string, object>();
        private readonly Dictionary<string, AsyncQueryResult> _PendingQueries = new Dictionary<string, AsyncQueryResult>();

        protected DataSource(IDPIContainer container, ILogger logger)
        {
            _Container = container;
            _Log = logger;
            _TypeLoader = container == null ? null : container.TypeLoader;
        }

        /// <summary>True once this host has written to the device.</summary>
        public bool IsSameHost { get; set; }

        public virtual void Initialize(DataSourceDefinition definition)
        {
            _DataSourceDefinition = definition;
        }

        public abstract StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo);

        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult value, out DiagnosticInfo diagnosticInfo)
        {
            ItemValueResultCollection values;
            DiagnosticInfoCollection diagnostics;
            StatusCode status = Read(context, new ItemCollection { itemToRead }, out values, out diagnostics);
            value = values == null ? null : values[itemToRead.Name];
            diagnosticInfo = diagnostics == null ? null : diagnostics.FirstOrDefault();
            return status;
        }

        public abstract StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo);

        public abstract StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ref ItemResult[] results, ref DiagnosticInfo[] diagnosticInfos);

        public abstract Dictionary<string, List<string>> GroupVariablesByCommand(ItemCollection itemCollection, CommandType cmdType);

        /// <summary>
        /// The download groups, in the order they are written: each child of the data source
        /// definition is a group, and its children name the items.
        /// </summary>
        public List<List<string>> GetDownloadItemsInChronologicalOrder()
        {
            return _DataSourceDefinition == null ? new List<List<string>>()
                : _DataSourceDefinition.Children.Select(group => group.Children.Select(item => item.Name).ToList()).ToList();
        }

        #region Item cache

        /// <summary>The items that have a cached value.</summary>
        protected ItemCollection GetCachedParameters(ItemCollection items)
        {
            lock (_Cache)
            {
                return new ItemCollection(items.Where(item => item != null && _Cache.ContainsKey(item.Name)));
            }
        }

        /// <summary>The items that have no cached value and must be read from the device.</summary>
        protected ItemCollection GetNonCachedParameters(ItemCollection items)
        {
            lock (_Cache)
            {
                return new ItemCollection(items.Where(item => item != null && !_Cache.ContainsKey(item.Name)));
            }
        }

        /// <summary>The cached value of the item, or null.</summary>
        public object GetCachedParameterData(string name)
        {
            lock (_Cache)
            {
                object value;
                _Cache.TryGetValue(name, out value);
                return value;
            }
        }

        public void SetCachedParameterData(string name, object value)
        {
            lock (_Cache)
            {
                _Cache[name] = value;
            }
        }

        /// <summary>Drops the cached values of the named items, or every cached value for null.</summary>
        public bool ExpireCache(List<string> names)
        {
            lock (_Cache)
            {
                if (names == null)
                {
                    _Cache.Clear();
                }
                else
                {
                    names.ForEach(name => _Cache.Remove(name));
                }
            }
            return true;
        }

        #endregion

        #region Channel

        /// <summary>
        /// Sends the query's frame over the container's communication channel. The result is
        /// completed with Bad status at once when there is no channel or it refuses the request.
        /// </summary>
        public virtual AsyncQueryResult ExecuteCommand(ChannelQuery query)
        {
            AsyncQueryResult result = new AsyncQueryResult();
            IFdtCommunication channel = _Container == null ? null : _Container.Communication;
            if (channel == null || query == null || query.Data == null)
            {
                _Log.Error("DataSource::ExecuteCommand: No communication channel or no request data.", LogType.FileOnly);
                result.IsCompleted = true;
                return result;
            }
            string invokeId = Guid.NewGuid().ToString();
            lock (_PendingQueries)
            {
                _PendingQueries.Add(invokeId, result);
            }
            if (!channel.TransactionRequest(invokeId, query.Data, this))
            {
                _Log.Error(string.Format("DataSource::ExecuteCommand: The channel refused the request {0}.", invokeId), LogType.FileOnly);
                lock (_PendingQueries)
                {
                    _PendingQueries.Remove(invokeId);
                }
                result.IsCompleted = true;
            }
            return result;
        }

        /// <summary>Completes the query of the invoke id: Good with the reply's bytes, or Bad when refused.</summary>
        void IFdtCommunicationEvents.OnTransactionResponse(string invokeId, byte[] response)
        {
            AsyncQueryResult result;
            lock (_PendingQueries)
            {
                if (!_PendingQueries.TryGetValue(invokeId, out result))
                {
                    return;
                }
                _PendingQueries.Remove(invokeId);
            }
            result.Response.Data = response;
            result.Response.StatusCode = response == null ? StatusCode.Bad : StatusCode.Good;
            result.IsCompleted = true;
        }

        #endregion
    }
}
