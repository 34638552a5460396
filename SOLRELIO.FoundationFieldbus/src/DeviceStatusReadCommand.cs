/*
 * Derives a device status value from configured alert items. The name of the first requested item
 * selects an expression definition in the ExpressionSection of the configuration; its children are
 * device states, and each state lists alert items. The alert items of all states are read in one
 * call. The states are then checked in ascending priority, and the first state with any alert item
 * whose value parses as true supplies the result value. IsAlertActive does the check for each
 * state, and missing configuration ends the read with Bad.
 */
namespace SOLRELIO.FoundationFieldbus
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.Util;
    using SOLRELIO.Configuration;
    using SOLRELIO.Network;

    /// <summary>
    /// Represents the command that reads the device status from its alert states.
    /// </summary>
    public class DeviceStatusReadCommand : FFCommand
    {
        #region Ctor

        /// <summary>
        /// Kept so that Read can look up the ExpressionSection.
        /// </summary>
        public FFConfiguration _Config;
        public DeviceStatusReadCommand(
            IDataSource dataSource, FFCommandDefinition tag, FFConfiguration config, ILogger logger)
            : base(dataSource, tag, config, logger)
        {
            _Config = config;
        }

        #endregion

        #region Public Methods

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode statusCode = StatusCode.Good;

            values = new ItemValueResultCollection();
            diagnosticInfo= new DiagnosticInfoCollection();
            ItemCollection itemCollection = new ItemCollection();

            // Only the first requested item is used; its name is both the result's name and the
            // key of the expression definition.
            string deviceState = itemsToRead.FirstOrDefault().Name;

            // The result defaults to "Good" with a Bad status. It keeps that status when the
            // configuration is incomplete; once the alert items are read it takes their status.
            ItemValueResult result = new ItemValueResult(deviceState) { Value = "Good", StatusCode = StatusCode.Bad };
            if (result != null)
            {
                values.Add(result);
            }

            // Each early return below leaves the result in values with value "Good" and status
            // Bad.
            var section = _Config.GetSection("ExpressionSection");
            if (null == section)
            {
                _Log.Error("DeviceStatusReadCommand::Read: Failed to read device status bit, expression section is not defined in Protocol Configuration xml",LogType.FileOnly);
                return StatusCode.Bad;
            }

            var exprDef = section.GetElement(deviceState) as ExprCommandDefinition;
            if (null == exprDef)
            {
                _Log.Error(string.Format("DeviceStatusReadCommand::Read: Failed to read device status bit, unable to get the expression command defintion for parmaeter {0}", deviceState),LogType.FileOnly);
                return StatusCode.Bad;
            }
            IEnumerable<FFDeviceStateDefinition> stateList = exprDef.GetChildren().Cast<FFDeviceStateDefinition>();
            if (null == stateList)
            {
                _Log.Error(string.Format("DeviceStatusReadCommand::Read: Failed to read device status bit, unable to get the state list for expression command defintion {0}", deviceState),LogType.FileOnly);
                return StatusCode.Bad;
            }

            // Gathers the items of every state into one collection so that the device is read only
            // once.
            foreach (var state in stateList.OrderBy(p => p.Priority))
            {
                if(null == state)
                {
                    continue;
                }

                foreach(IConfigurationElement element in state.GetChildren())
                {
                    // This is a direct cast, so a child of another type throws rather than being
                    // skipped; only null children reach the check below.
                    ItemDefinition itemDef = (ItemDefinition)element;
                    if(null == itemDef)
                    {
                        continue;
                    }

                    Item item = new Item(itemDef.Name);
                    itemCollection.Add(item);
                }
            }

            if (itemCollection.Count > 0)
            {
                ItemValueResultCollection valueResultCollection = new ItemValueResultCollection();
                // Reads with a new OperationContext rather than the caller's, and diagnosticInfo
                // is replaced by the diagnostics of this read.
                statusCode = _DataSource.Read(new OperationContext(), itemCollection, out valueResultCollection,out diagnosticInfo);

                // Lower Priority numbers are checked first. Example: if the states with priorities
                // 1 and 2 are both active, the value of priority 1 is returned.
                foreach (var state in stateList.OrderBy(p => p.Priority))
                {
                    if(null == state)
                    {
                        continue;
                    }

                    bool isActive = this.IsAlertActive(state, valueResultCollection);
                    if(isActive)
                    {
                        result.Value = state.Value;
                        result.StatusCode = statusCode;
                        return statusCode;
                    }
                }
                // No state is active, so the value stays "Good" and takes the read's status.
                result.StatusCode = statusCode;
            }

            // When no state lists an item, no read happens: this returns Good while the result
            // keeps its Bad status.
            return statusCode;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Returns true as soon as one of the state's items has a value that parses as a boolean
        /// true; items that are missing from the results, null, or unparsable count as false.
        /// </summary>
        private bool IsAlertActive(FFDeviceStateDefinition stateDefinition, ItemValueResultCollection valueResultCollection)
        {          
            bool result = false;

            var itemDefinitionCollection = stateDefinition.GetChildren();
            if(null == itemDefinitionCollection)
            {
                _Log.Error(string.Format("DeviceStatusReadCommand:IsAlertActive:Unable to check alert condition, Items are not present in {0} state", stateDefinition.Name),LogType.FileOnly);
                return result;
            }

            foreach (IConfigurationElement elem in stateDefinition.GetChildren())
            {
                if(null == elem)
                {
                    continue;
                }

                ItemDefinition itemDef = (ItemDefinition)elem;

                if(null == itemDef)
                {
                    continue;
                }

                // Names are compared with case-sensitive string equality.
                ItemValueResult getValue = valueResultCollection.Where(IV => IV.Name.Equals(itemDef.Name)).FirstOrDefault();

                if (null != getValue && null != getValue.Value)
                {
                    // Only "true" or "false", in any letter case, parse; a value such as "1" fails
                    // to parse and leaves result false.
                    bool.TryParse(getValue.Value.ToString(),out result);
                    if (result)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
