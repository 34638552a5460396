/*
 * Builds the command tables of a Foundation Fieldbus data source from a loaded configuration and
 * creates command objects on demand. Initialize walks each child of the commandSection element. A
 * definition whose Access is "ReadWrite" has its Request parameters registered as a write command;
 * any other definition has its Reply parameters registered as a read command, and each accepted
 * definition is also kept by name. The data source maps an item name to a command name, and
 * GetCommandByName turns that name into a type through the definition's Value and the typeSection,
 * then instantiates it. Initialize reads through the base GetElement, so FFDataSource calls Load
 * before it, and lookups find nothing until Initialize has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Util;


namespace SOLRELIO.FoundationFieldbus
{
	public class FFConfiguration : Configuration.Configuration
	{

		/// <summary>
		/// Passed to each command GetCommandByName creates, as the first constructor argument.
		/// </summary>
		protected FFDataSource _DataSource;
		/// <summary>
		/// Read command name to the parameters built from its Reply element; filled only for
		/// definitions whose Access is not "ReadWrite".
		/// </summary>
		CommandDictionary _ReadCommandDictionary = new CommandDictionary();
		/// <summary>
		/// Write command name to the parameters built from its Request element; filled only for
		/// "ReadWrite" definitions, so such commands have no entry in the read tables.
		/// </summary>
		CommandDictionary _WriteCommandDictionary = new CommandDictionary();
		/// <summary>
		/// Each read parameter object to the name of its command; GetReadCommandName and
		/// GetRecordItems search it, the first by parameter Name.
		/// </summary>
		ParameterCollection _ReadParamCmdMap = new ParameterCollection();
		ParameterCollection _WriteParamCmdMap = new ParameterCollection();
		/// <summary>
		/// Every accepted definition by Name, read and write alike, including ones whose
		/// Transaction or parameter elements were missing and so have no entry in the command
		/// tables.
		/// </summary>
		Dictionary<string, FFCommandDefinition> _CommandTagCollection = new Dictionary<string, FFCommandDefinition>();
		
		public FFConfiguration(FFDataSource dataSource, ITypeLoader typeLoader, ILogger logger)
			: base(typeLoader, logger)
		{
			_DataSource = dataSource;
		}
		#region Setup
		public override void Initialize()
		{
			IConfigurationElement commands = base.GetElement("commandSection");
			if (commands == null)
			{
				_Log.Error("FFConfiguration::Initialize:Command Section is not defined in FF Configuration xml", LogType.FileOnly);
				return;
			}
			// Null children are skipped, and a definition that fails its checks is logged and
			// skipped inside AddCommandTag, but an exception from a duplicate name or a bad cast
			// stops the loop and leaves later commands unregistered.
			foreach (var cmd in commands.Children)
			{
				if (cmd != null)
				{
					AddCommandTag(cmd);
				}
			}
		}

		private void AddCommandTag(IConfigurationElement commandDefinition)
		{
			if(commandDefinition == null)
			{
				_Log.Error("FFConfiguration::AddCommandTag:HART Command Definition is null",LogType.FileOnly);
				return;
			}
			if (!(commandDefinition is FFCommandDefinition))
			{
				_Log.Error(string.Format("FFConfiguration::AddCommandTag:Definition {0} is not FFCommandDefinition type", commandDefinition.Name), LogType.FileOnly);
				return;
			}
			FFCommandDefinition commandDefn = commandDefinition as FFCommandDefinition;
			// The comparison is exact and case-sensitive, so "readwrite" or "Write" registers the
			// command as a read command.
			if (commandDefn.Access == "ReadWrite")
			{
				AddToWriteCommandDictionary(commandDefn);
			}
			else
			{
				AddToReadCommandDictionary(commandDefn);
			}
			// Reached also when the dictionary step returned early; a second definition with the
			// same Name makes Dictionary.Add throw ArgumentException.
			_CommandTagCollection.Add(commandDefn.Name, commandDefn);


		}
		/// <summary>
		/// Builds one FFParameter per child of Transaction/Reply, copying the definition's
		/// attributes, and stores the list under the command name. A missing Transaction or Reply,
		/// or one that is not a ConfigurationElement, leaves the command out of both read tables; a
		/// Reply with no children stores an empty list.
		/// </summary>
		void AddToReadCommandDictionary(IConfigurationElement commandDefinition)
		{
			List<IParameter> parameters = new List<IParameter>();
			IConfigurationElement transaction = commandDefinition.GetElement("Transaction");
			if (transaction == null)
			{
				_Log.Error(string.Format("FFConfiguration::AddToReadCommandDictionary:Command Element doesn't have Transaction Tag, failed to add command to dictionary for the command {0}.", commandDefinition.Name), LogType.FileOnly);
				return;
			}
			var configElmTransaction = transaction as ConfigurationElement;
			if (configElmTransaction == null)
			{
				_Log.Error(string.Format("FFConfiguration::AddToReadCommandDictionary:Configuration element is not a valid transaction element of commmand {0}.",commandDefinition.Name),LogType.FileOnly);
				return;
			}
			IConfigurationElement resphost = configElmTransaction.GetElement("Reply");
			if (resphost == null)
			{
				_Log.Error(string.Format("FFConfiguration::AddToReadCommandDictionary:Command {0} transaction doesn't have the child parameter defintions.",commandDefinition.Name),LogType.FileOnly);
				return;
			}
			var configElmResphost = resphost as ConfigurationElement;
			if (configElmResphost == null)
			{
				return;
			}
			foreach (var childElm in configElmResphost.Children)
			{
				// A direct cast: a child that is not an FFParamDefinition throws
				// InvalidCastException, which Initialize does not catch.
				var paramDefn = (FFParamDefinition)childElm;
				FFParameter param = new FFParameter(paramDefn.Name, paramDefn.DataType, paramDefn.Length, _Log)
				{
					Value = paramDefn.Value,
					Group = paramDefn.Group,
					Position = paramDefn.Position,
                    IsConstantParam = paramDefn.IsConstantParam,
					BitPosition = paramDefn.BitPosition,
					Bitmask = paramDefn.Bitmask,
					ShiftLeft = paramDefn.ShiftLeft,
					ShiftRight = paramDefn.ShiftRight,
					ProcessItemName = paramDefn.ProcessItemName,
					ScalingFactor = paramDefn.ScalingFactor,
					Operation = paramDefn.Operation,
                    
			};
			parameters.Add(param);
				// Keyed by the new parameter object, so two commands with a same-named parameter
				// both get entries; a lookup by name then returns whichever the map yields first.
				_ReadParamCmdMap.Add(param, commandDefinition.Name);
			}
			_ReadCommandDictionary.Add(commandDefinition.Name, parameters);
		}
		/// <summary>
		/// Same steps as the read variant, but takes the Transaction/Request children and fills the
		/// write tables.
		/// </summary>
		void AddToWriteCommandDictionary(IConfigurationElement commandDefinition)
		{
			List<IParameter> parameters = new List<IParameter>();
			IConfigurationElement transaction = commandDefinition.GetElement("Transaction");
			if (transaction == null)
			{
				_Log.Error(string.Format("FFConfiguration::AddToReadCommandDictionary:Command Element doesn't have Transaction Tag, failed to add command to dictionary for the command {0}.",commandDefinition.Name),LogType.FileOnly);
				return;
			}
			var configElmTransaction = transaction as ConfigurationElement;
			if (configElmTransaction == null)
			{
				_Log.Error(string.Format("FFConfiguration::AddToReadCommandDictionary:Configuration element is not a valid transaction element of commmand {0}.",commandDefinition.Name),LogType.FileOnly);
				return;
			}
			IConfigurationElement resphost = configElmTransaction.GetElement("Request");
			if (resphost == null)
			{
				_Log.Error(string.Format("FFConfiguration::AddToReadCommandDictionary:Command {0} transaction doesn't have the child parameter defintions.",commandDefinition.Name),LogType.FileOnly);
				return;
			}
			var configElmResphost = resphost as ConfigurationElement;
			if (configElmResphost == null)
			{
				return;
			}
			foreach (var childElm in configElmResphost.Children)
			{
				var paramDefn = (FFParamDefinition)childElm;
				FFParameter param = new FFParameter(paramDefn.Name, paramDefn.DataType, paramDefn.Length, _Log)
				{
					Bitmask = paramDefn.Bitmask,
					ShiftLeft = paramDefn.ShiftLeft,
					ShiftRight = paramDefn.ShiftRight,
					Value = paramDefn.Value,
					Group = paramDefn.Group,
					Position = paramDefn.Position,
                    IsConstantParam = paramDefn.IsConstantParam,
					BitPosition = paramDefn.BitPosition,
					ProcessItemName = paramDefn.ProcessItemName,
					ScalingFactor = paramDefn.ScalingFactor,
					Operation = paramDefn.Operation
				};
				parameters.Add(param);
				_WriteParamCmdMap.Add(param, commandDefinition.Name);
			}
			_WriteCommandDictionary.Add(commandDefinition.Name, parameters);

		}
		#endregion
		/// <summary>
		/// Returns the parameter list stored for a read command, or null when the name is empty or
		/// was not registered as a read command; a "ReadWrite" command is found only by
		/// GetRequestCollection.
		/// </summary>
		public List<IParameter> GetResponseCollection(string commandName)
		{
			List<IParameter> responseCollection = null;
			if (string.IsNullOrEmpty(commandName))
			{
				_Log.Error("FFConfiguration::GetResponseCollection:Failed to get the response collection, commandName argument is empty",LogType.FileOnly);
				return responseCollection;
			}

			var isValuePresent = _ReadCommandDictionary.TryGetValue(commandName, out responseCollection);
			if (!isValuePresent)
			{
				_Log.Error(string.Format("FFConfiguration::GetResponseCollection:Unable to get the Response ParameterCollection for the command {0}", commandName),LogType.FileOnly);
				return responseCollection;
			}
			return responseCollection;

		}
		/// <summary>
		/// Returns the parameter list stored for a "ReadWrite" command, or null when the name is
		/// empty or not a write command.
		/// </summary>
		public List<IParameter> GetRequestCollection(string commandName)
		{
			List<IParameter> requestCollection = null;
			if (string.IsNullOrEmpty(commandName))
			{
				_Log.Error("FFConfiguration::GetRequestCollection:Failed to get the Request collection, commandName argument is empty", LogType.FileOnly);
				return requestCollection;
			}

			var isValuePresent = _WriteCommandDictionary.TryGetValue(commandName, out requestCollection);
			if (!isValuePresent)
			{
				_Log.Error(string.Format("FFConfiguration::GetRequestCollection:Unable to get the Request ParameterCollection for the command {0}", commandName), LogType.FileOnly);
				return requestCollection;
			}
			return requestCollection;

		}
		/// <summary>
		/// Returns the command of the first read parameter whose Name equals itemName; an empty
		/// string, not null, signals an empty name or no match. The search is linear over every
		/// registered read parameter.
		/// </summary>
		public string GetReadCommandName(string itemName)
		{
			string commandName = string.Empty;
			if (string.IsNullOrEmpty(itemName))
			{
				_Log.Error("FFConfiguration::GetReadCommandName:Failed to get the Read Command, commandName argument is empty", LogType.FileOnly);
				return commandName;
			}
			var param = _ReadParamCmdMap.Keys.Where(x => x.Name == itemName).FirstOrDefault();
			
			if (param == null)
			   {
				_Log.Error(string.Format("FFConfiguration::GetReadCommandName:Failed to get the Read Command, Parameter {0} is not available in ReadParameterCommandMap", itemName), LogType.FileOnly);
				return commandName;
			   }
			commandName = _ReadParamCmdMap[param];
			return commandName;
			
		}

		/// <summary>
		/// The items read from the record (FF index) that this write command writes to. A write can
		/// change the record's other members as well (a block's actual mode follows its target mode).
		/// </summary>
		public List<string> GetRecordItems(string writeCommandName)
		{
			FFCommandDefinition written;
			// An empty name, an unknown command, a null definition or an Index of 0 yields an
			// empty list, so 0 means the command addresses no record.
			if (string.IsNullOrEmpty(writeCommandName) || !_CommandTagCollection.TryGetValue(writeCommandName, out written) || written == null || written.Index == 0)
			{
				return new List<string>();
			}
			// Scans every read parameter and keeps those whose command has the same Index.
			// Example: a write command with Index 5, read command A at Index 5 with parameters X
			// and Y, and B at Index 7 with Z, gives [X, Y]; Distinct drops a name shared by two
			// read commands of that record.
			return _ReadParamCmdMap.Where(pair => { FFCommandDefinition read; return _CommandTagCollection.TryGetValue(pair.Value, out read) && read != null && read.Index == written.Index; })
				.Select(pair => pair.Key.Name).Distinct().ToList();
		}

		public string GetWriteCommandName(string itemName)
		{
			string commandName = string.Empty;
			if (string.IsNullOrEmpty(itemName))
			{
				_Log.Error("FFConfiguration::GetWriteCommandName:Failed to get the Write Command, commandName argument is empty", LogType.FileOnly);
				return commandName;
			}
			var param = _WriteParamCmdMap.Keys.Where(x => x.Name == itemName).FirstOrDefault();
			if (param == null)
			{
				_Log.Error(string.Format("FFConfiguration::GetWriteCommandName:Failed to get the Write Command, Parameter {0} is not available in WriteParameterCommandMap", itemName), LogType.FileOnly);
				return commandName;
			}
			commandName = _WriteParamCmdMap[param];
			return commandName;

		}

		/// <summary>
		/// Creates a new command object on each call; the caller owns it and disposes it, as
		/// FFDataSource does with using and finally. commandName must not be null, since
		/// Dictionary.TryGetValue throws ArgumentNullException on a null key. Other failures are
		/// logged and return null.
		/// </summary>
		public FFCommand GetCommandByName(string commandName)
		{
			FFCommand command = null;
			FFCommandDefinition commandDefn = null;

			var isValuePresent = _CommandTagCollection.TryGetValue(commandName, out commandDefn);
			if (!isValuePresent)
			{
				_Log.Error(string.Format("FFConfiguration::GetCommandByName: Failed to get command by name for commandName {0}. Unable to get the value from the CommandCollection", commandName), LogType.FileOnly);
				return command;
			}
			if (commandDefn == null || _DataSource == null)
			{
				_Log.Error(string.Format("FFConfiguration::GetCommandByName: Failed to get command by name for commandName {0}. Command tag or DataSource is Null", commandName), LogType.FileOnly);
				return command;
			}
			// The definition's Value, not its Name, names the typeSection entry that holds the
			// implementing type.
			Type type = GetCommandType(commandDefn.Value);
			if (type == null)
			{
				_Log.Error(string.Format("FFConfiguration::GetCommandByName: Failed to get command by name for commandName {0}. Command Definitions value is empty", commandName), LogType.FileOnly);
				return command;
			}
			try
			{
				// The type needs a public constructor taking the data source, definition,
				// configuration and logger in that order; a missing constructor or one that throws
				// is caught and logged, and a type that is not an FFCommand yields null through
				// as.
				command = Activator.CreateInstance(type, new object[] { _DataSource, commandDefn, this, _Log }) as FFCommand;
			}
			catch (Exception ex)
			{
				_Log.Exception("FFConfiguration::GetCommandByName:Failed to create Command Definition", ex, LogType.FileOnly);
			}

			return command;
		}
		/// <summary>
		/// Looks up the typeSection element with the given name, which must be a TypeDefinition,
		/// and returns what the base TypeLoader gives for its Type string; null when the section or
		/// element is missing.
		/// </summary>
		public Type GetCommandType(string commandName)
		{
			Type type = null;
			var typeSection = base.GetSection("typeSection");
			if (typeSection == null)
			{
				_Log.Error(string.Format("FFConfiguration::GetCommandType:Unable to get CommandType for the CommandName {0}, TypeSection is null", commandName),LogType.FileOnly);
				return type;
			}
			var commandTag = typeSection.GetElement(commandName) as TypeDefinition;
			if (commandTag == null)
			{
				_Log.Error(string.Format("FFConfiguration::GetCommandType:Unable to get CommandType for the CommandName {0}, Command is not re",commandName),LogType.FileOnly);
				return type;
			}
			type = base.TypeLoader.LoadType(commandTag.Type);
			return type;
		}
	}
}
