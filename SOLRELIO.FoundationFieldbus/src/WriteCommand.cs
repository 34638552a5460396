/*
 * Writes a command's parameters and then runs the command. Callers supply values for some of the
 * parameters in _Requests, and any parameter they don't supply is read from the data source first.
 * The whole command then runs through ExecuteCommand. The single-item Write wraps its item in a
 * collection and delegates to the collection overload, so both entry points share one sequence.
 * The parameters in _Requests are updated in place on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.FoundationFieldbus
{
	public class WriteCommand : FFCommand
	{
		public WriteCommand(IDataSource dataSource, FFCommandDefinition tag, FFConfiguration config, ILogger logger)
			: base(dataSource, tag, config, logger)
		{
			// The request parameter set is fetched once here and reused by every Write on this
			// instance.
			_Requests = GetRequestParameterCollection();
		}

		public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
		{
			Guard.ArgumentNotNull(context, "context");
			Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

			StatusCode sc = StatusCode.Good;
			result = null;
			diagnosticInfo = null;

			ItemValueCollection itemsToWrite = new ItemValueCollection();
			ItemResultCollection resultCollection = new ItemResultCollection();
			DiagnosticInfoCollection diagnosticInfoCollection = new DiagnosticInfoCollection();
			itemsToWrite.Add(itemToWrite);

			// With one input item the collection overload reserves one result, so only the first
			// result and diagnostic are handed back.
			sc = Write(context, itemsToWrite, out resultCollection, out diagnosticInfoCollection);

			if (resultCollection != null && resultCollection.Count > 0)
			{
				result = resultCollection[0];
			}

			if (diagnosticInfoCollection != null && diagnosticInfoCollection.Count > 0)
			{
				diagnosticInfo = diagnosticInfoCollection[0];
			}

			return sc;
		}

		public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
		{
			Guard.ArgumentNotNull(context, "context");
			Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

			StatusCode sc = StatusCode.Good;

			resultCollection = new ItemResultCollection();
			diagnosticInfo = new DiagnosticInfoCollection();
			
			// Reserve an ItemResult for each Write Item
			ItemResult resultItem = null;
			foreach (ItemValue item in itemsToWrite)
			{
				resultItem = new ItemResult(new ItemIdentifier(item.Name));
				resultCollection.Add(resultItem);
			}

			// Set value of Write List Item in Request List
			ItemCollection requestItems = new ItemCollection();
			foreach (IParameter param in _Requests)
			{
				object value = null;
				IParameter paramFound = null;

				// A parameter the caller supplied takes that value. A parameter the caller left
				// out is queued in requestItems so it can be refreshed from the data source before
				// the command runs.
				if (itemsToWrite.Contains(param.Name))
				{
					param.Value = itemsToWrite[param.Name].Value;
					// param.Value already holds the raw written value when param is passed to the
					// scaling helpers.
					value = IsParameterHasScalingFactor(param) ? CalculateScalingFactor(param) : itemsToWrite[param.Name].Value;
					paramFound = _Requests.Find(x => x.Name == param.Name);
				}
				else
				{
					paramFound = _Requests.Find(x => x.Name == param.Name);
					Item item = new Item(new ItemIdentifier(param.Name));
					requestItems.Add(item);
				}

				// only update param if write operation is in progress
				if (value != null)
				{
					// Stores the scaled value over the raw one. value stays null for parameters
					// that weren't written, so those are left for the read below.
					paramFound.Value = value;
				}
			}

			if (requestItems.Count > 0)
			{
				ItemValueResultCollection valueResultCollection = null;
				DiagnosticInfoCollection diagnosticInfoCollection = null;

				// If this read fails, its status is returned at the early exit below and
				// ExecuteCommand is not called.
				sc = _DataSource.Read(context, requestItems, out valueResultCollection, out diagnosticInfoCollection);

				if (StatusCode.IsGood(sc))
				{
					foreach (IParameter param in _Requests)
					{
						if (valueResultCollection.Contains(param.Name))
						{
							// Only parameters present in the read results are refreshed. The
							// others keep whatever value they already had.
							param.Value = valueResultCollection[param.Name].Value;
						}
					}
				}
			}

			// Execute Command
			if (!StatusCode.IsGood(sc))
			{
				return sc;
			}

			// Reached only when the read succeeded or was not needed.
			sc = ExecuteCommand(context);

			return sc;
		}
	}
}
