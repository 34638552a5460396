/*
 * Serves reads and writes of Foundation Fieldbus items by mapping each item to the command that
 * carries it, running each such command once per request and keeping a parameter cache in step.
 * Initialize loads an FFConfiguration from the definition's configuration path, and later calls
 * depend on it. Read fills results from the cache first, then groups the remaining items by read
 * command, runs each command and caches good values. Both Write overloads group items by write
 * command, write through each command, expire the cached members of the written record and cache
 * the written values that succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.FoundationFieldbus
{
	public class FFDataSource : DataSource
	{
		/// <summary>
		/// Stays null when Initialize finds no definition or path; Read then returns Bad and
		/// GroupVariablesByCommand returns an empty dictionary.
		/// </summary>
		FFConfiguration _Configuration;

		#region "Constructor"
		public FFDataSource(IDPIContainer container,ILogger logger)
			: base(container,logger)
		{
				_Log = logger;
		}
		#endregion

		#region IDataSource
		public override void Initialize(DataSourceDefinition definition)
		{
			base.Initialize(definition);
			if (_DataSourceDefinition == null || _DataSourceDefinition.ConfigurationPath == null)
			{
				_Log.Error("FFDataSource::Initialize: Failed to initialize HART DataSource. DataSourceDefinition or Configuration Path not found",LogType.FileOnly);
				return;
			}
			_Configuration = new FFConfiguration(this, _TypeLoader,_Log);
			bool retVal = _Configuration.Load(_DataSourceDefinition.ConfigurationPath);
			// If Load fails, _Configuration is kept but never initialized, so its tables stay
			// empty and each item lookup returns an empty command name.
			if (!retVal)
			{
				_Log.Error(string.Format("FFDataSource::Initialize:Failed to load the HartConfiguration from the path {0}", _DataSourceDefinition.ConfigurationPath),LogType.FileOnly);
				return;
			}
			_Configuration.Initialize();

		}
		
		/// <summary>
		/// This method is a overridden method of DataSource.Read
		/// </summary>
		/// <param name="context"></param>
		/// <param name="itemsToRead"></param>
		/// <param name="values"></param>
		/// <returns></returns>
		public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
		{
			// Stays Good unless a command returns an error status or an item result is not good;
			// each such case overwrites it, so the last one seen is returned.
			StatusCode retVal = StatusCode.Good;
			diagnosticInfo = null;
			values = new ItemValueResultCollection();
			Dictionary<string,List<string>> tempWorkingCommands = new Dictionary<string,List<string>>();
			// A result is added for every requested item first, so each entry exists even when no
			// command handles it. As in Write, it holds status 5100 until its command runs.
			foreach (Item item in itemsToRead)
			{
				ItemValueResult itemValueResult = new ItemValueResult(new ItemIdentifier(item.Name));				
				itemValueResult.StatusCode = (StatusCode)5100;
				values.Add(itemValueResult);
			}
			// Items returned by GetCachedParameters take their value from GetCachedParameterData
			// and Good status without any device command.
			ItemCollection itemsNotInCache = GetCachedParameters(itemsToRead);
			if(itemsNotInCache != null)
			{
				foreach (Item item in itemsNotInCache)
				{
					if(item != null && values.Contains(item.Name))
					{
						ItemValueResult ivResult = values[item.Name];
						ivResult.Value = GetCachedParameterData(item.Name);
						ivResult.StatusCode = StatusCode.Good;
					}
				}
			}

			// The items from GetNonCachedParameters are the ones sent to commands. The
			// configuration check comes after the cache step, so with no configuration the cached
			// results are filled but the call returns Bad.
			ItemCollection itemsNotInCache2 = GetNonCachedParameters(itemsToRead);
			if(_Configuration == null)
			{
				_Log.Error("FFDataSource::Read:Configuration is null, returning bad status code.",LogType.FileOnly);
				return StatusCode.Bad;
			}
            // Groups items by read command with distinct names per command. Example: T1 and T2
            // read by CmdA and T3 by CmdB give {CmdA: [T1, T2], CmdB: [T3]}, so CmdA runs once for
            // both items. An item with no read command is logged and keeps status 5100.
            foreach (Item item in itemsNotInCache2)
			{
				if (item != null) 
				{
					var commandName = _Configuration.GetReadCommandName(item.Name);
					if (string.IsNullOrEmpty(commandName))
					{
						_Log.Error(string.Format("FFDataSource::Read: ReadCommand is not available for the item {0}", item.Name), LogType.FileOnly);
					}
					else
					{
						if(tempWorkingCommands.ContainsKey(commandName))
						{
							if (!tempWorkingCommands[commandName].Contains(item.Name))
							{
								tempWorkingCommands[commandName].Add(item.Name);
							}
						}
						else
						{
							List<string> tempCommands = new List<string>();
							tempCommands.Add(item.Name);
							tempWorkingCommands.Add(commandName,tempCommands);
						}
					}
				}
			}
			foreach (var commandName in tempWorkingCommands.Keys)
			{
				if(_Configuration == null)
				{
					return StatusCode.Bad;
				}
				if (!String.IsNullOrEmpty(commandName))
				{
					// Each command object serves this group only and is disposed at the end of the
					// block, also when continue skips a null command.
					using (FFCommand command = _Configuration.GetCommandByName(commandName))
					{
						if (command == null)
						{
							_Log.Error(string.Format("FFDataSource::Read:Unable to get FFIndex for the commandName {0}", commandName),LogType.FileOnly);
							continue;
						}
						ItemCollection processItems = new ItemCollection();
						foreach (var item in tempWorkingCommands[commandName])
						{
							if (item != null)
							processItems.Add(new Item(item));
						}
						ItemValueResultCollection commandValues;
						// diagnosticInfo is overwritten by each command, so the caller receives
						// what the last command to run wrote.
						StatusCode commandRetVal = command.Read(context, processItems, out commandValues, out diagnosticInfo);
						if (StatusCode.IsError(commandRetVal.Code))
						{
							retVal = commandRetVal;
						}
					
						if (commandValues != null)
						{
							foreach (ItemValueResult itemValueResult in commandValues)
							{
								if (!StatusCode.IsGood(itemValueResult.StatusCode))
								{
									retVal = itemValueResult.StatusCode;
									_Log.Error(string.Format("FFDataSource::Read: Error while reading the item {0} and Status {1}", itemValueResult.Name,itemValueResult.StatusCode),LogType.FileOnly);
								}
								// Results for names that were not requested are ignored.
								if (values.Contains(itemValueResult.Name))
								{
									ItemValueResult ivResult = values[itemValueResult.Name];
									ivResult.Value = itemValueResult.Value;
									ivResult.StatusCode = itemValueResult.StatusCode;
									// Values are cached only when both the command as a whole and
									// the single item result returned good.
									if (StatusCode.IsGood(commandRetVal) && StatusCode.IsGood(ivResult.StatusCode))
										SetCachedParameterData(ivResult.Name, ivResult.Value);
								}
							}
						}
					}
				}
			}
			return retVal;

		}
		/// <summary>
		/// No cache is consulted before writing: each item with a write command goes to that
		/// command.
		/// </summary>
		public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results,out DiagnosticInfoCollection diagnosticInfo)
		{
			StatusCode retVal = StatusCode.Good;
			diagnosticInfo = null;
			results = new ItemResultCollection();
			Dictionary<string,List<string>> tempWorkingCommands = new Dictionary<string,List<string>>();
			foreach (ItemValue item in itemsToWrite)
			{
				ItemResult ivResult = new ItemResult();
				ivResult.Name = item.Name;
				ivResult.StatusCode = (StatusCode)5100;
				results.Add(ivResult);
			}

			// An item with no write command is logged and keeps status 5100 in results.
			foreach (ItemValue item in itemsToWrite)
			{
				var commandName = _Configuration.GetWriteCommandName(item.Name);
				if(string.IsNullOrEmpty(commandName))
				{
					_Log.Error(string.Format("FFDataSource::Write: Item {0} not available",item.Name),LogType.FileOnly);
				}
				else
				{
					if(tempWorkingCommands.ContainsKey(commandName))
					{
						if (!tempWorkingCommands[commandName].Contains(item.Name))
						{
							tempWorkingCommands[commandName].Add(item.Name);
						}
					}
					else
					{
						List<string> tempCommands = new List<string>();
						tempCommands.Add(item.Name);
						tempWorkingCommands.Add(commandName,tempCommands);
					}
				}
			}
			foreach (var commandName in tempWorkingCommands.Keys)
			{  
				// Disposed in finally even if Write throws; a null command leaves its items at
				// status 5100.
				FFCommand command = _Configuration.GetCommandByName(commandName);
				try
				{
					if (command != null) 
					{ 
						ItemValueCollection processItems = new ItemValueCollection();
						ItemResultCollection localResults = null;
						foreach (var itemName in tempWorkingCommands[commandName])
						{
							// itemsToWrite is indexed by name, so processItems carries the
							// caller's values for this group.
							processItems.Add(itemsToWrite[itemName]);
						}
						
							// diagnosticInfo receives each command's output in turn, so the last
							// command's output is returned, as in Read.
							StatusCode commandRetVal = command.Write(context, processItems, out localResults, out diagnosticInfo);
							base.IsSameHost = true;
							// The record's other members may have changed with it: they are read again.
							ExpireCache(_Configuration.GetRecordItems(commandName));
							foreach (var processItem in processItems)
							{
								ItemResult itemResult = results[processItem.Name];
								// Each item gets the command's overall status, or its own
								// per-item status from localResults when the command is good.
								StatusCode itemStatus = commandRetVal;
								// Example: a Good command with localResults holding X as Bad and
								// no entry for Y gives X Bad and Y Good; a command that is not
								// good gives its own status to both.
								if (StatusCode.IsGood(commandRetVal) && localResults != null)
								{
									foreach (ItemResult localResult in localResults)
									{
										if (localResult != null && localResult.Name == processItem.Name)
											itemStatus = localResult.StatusCode;
									}
								}
								itemResult.StatusCode = itemStatus;		
								if (StatusCode.IsGood(itemStatus))
								{
									// Only items whose final status is good have the written value
									// stored in the cache.
									SetCachedParameterData(processItem.Name,processItem.Value);
								}
							 }
						if (StatusCode.IsError(commandRetVal))
						{
							retVal = commandRetVal;
						}
					}
					

				}
				finally
				{
					if(command != null) command.Dispose();
				}
			}

			return retVal;
		}
		/// <summary>
		/// Fills a caller-sized results array by each item's position in itemsToWrite; items at
		/// positions beyond its length get no result. Unlike the collection overload, each item
		/// gets the command's overall status and localResults is not consulted; the commands'
		/// diagnostics are not copied into diagnosticInfos.
		/// </summary>
		public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ref ItemResult[] results, ref DiagnosticInfo[] diagnosticInfos)
		{
			StatusCode retVal = StatusCode.Good;
		
			Dictionary<string,List<string>> tempWorkingCommands = new Dictionary<string,List<string>>();
			foreach (ItemValue item in itemsToWrite)
			{
				int index = itemsToWrite.IndexOf(item);
				if (index < results.Length)
				{
					ItemResult result = new ItemResult();
					result.Name = item.Name;
					result.StatusCode = (StatusCode)5100;
					results[index] = result;
				}
			}

			foreach (ItemValue item in itemsToWrite)
			{
				var commandName = _Configuration.GetWriteCommandName(item.Name);
				if(string.IsNullOrEmpty(commandName))
				{
					_Log.Error(string.Format("FFDataSource::Write: Item {0} not available",item.Name),LogType.FileOnly);
				}
				else
				{
					if(tempWorkingCommands.ContainsKey(commandName))
					{
						if (!tempWorkingCommands[commandName].Contains(item.Name))
						{
							tempWorkingCommands[commandName].Add(item.Name);
						}
					}
					else
					{
						List<string> tempCommands = new List<string>();
						tempCommands.Add(item.Name);
						tempWorkingCommands.Add(commandName,tempCommands);
					}
				}
			}
			foreach (var commandName in tempWorkingCommands.Keys)
			{  
				FFCommand command = _Configuration.GetCommandByName(commandName);
				try
				{
					if (command != null) 
					{ 
						ItemValueCollection processItems = new ItemValueCollection();
						ItemResultCollection localResults = null;
						DiagnosticInfoCollection localdiagnosticInfo = null;
						foreach (var itemName in tempWorkingCommands[commandName])
						{
							processItems.Add(itemsToWrite[itemName]);
						}
						
							StatusCode commandRetVal = command.Write(context, processItems, out localResults, out localdiagnosticInfo);
							base.IsSameHost = true;
							// The record's other members may have changed with it: they are read again.
							ExpireCache(_Configuration.GetRecordItems(commandName));
							foreach (var processItem in processItems)
							{
									// The position is found again by looking the name up in
									// itemsToWrite, so it matches the slot filled in the first
									// loop.
									var processedItemFromList = itemsToWrite[processItem.Name];
									var index = itemsToWrite.IndexOf(processedItemFromList);
									if (index != -1 && index < results.Length)
									{
										ItemResult itemResult = results[index];
										itemResult.StatusCode = commandRetVal;
										if (StatusCode.IsGood(commandRetVal))
										{
											SetCachedParameterData(processItem.Name,processItem.Value);
										}
									}
						}
						if (StatusCode.IsError(commandRetVal))
						{
							retVal = commandRetVal;
						}
					}
					

				}
				finally
				{
					if(command != null) command.Dispose();
				}
			}

			return retVal;
		}
		
		/// <summary>
		/// Group variables/parameters in Definition by their assigned command
		/// </summary>
		/// <param name="itemCollection"></param>
		/// <param name="cmdType"></param>
		/// <returns></returns>
		public override Dictionary<string, List<string>> GroupVariablesByCommand(ItemCollection itemCollection, CommandType cmdType)
		{
			Dictionary<string,List<string>> tempCommands = new Dictionary<string,List<string>>();
			// Loop through each item in the itemCollection and create a Dictionary list for each FF function/command we need to complie commands for
			if(itemCollection == null)
			{
				return tempCommands;
			}
			foreach (Item item in itemCollection)
			{
				if(_Configuration == null)
				{
					return tempCommands;
				}
				var commandName = cmdType.Equals(CommandType.Read)?_Configuration.GetReadCommandName(item.Name):_Configuration.GetWriteCommandName(item.Name);
				if(string.IsNullOrEmpty(commandName))
				{
					_Log.Error(string.Format("FFDataSource::GroupItemsByCommand: Command is not available for the item {0}",item.Name),LogType.FileOnly);
				}
				else
				{
					if(tempCommands.ContainsKey(commandName))
					{
						if (!tempCommands[commandName].Contains(item.Name))
						{
							tempCommands[commandName].Add(item.Name);
						}
					}
					else
					{
						List<string> tempParameters = new List<string>();
						tempParameters.Add(item.Name);
						tempCommands.Add(commandName,tempParameters);
					}
				}
			}

			return tempCommands;
		}
		#endregion


	}
}
