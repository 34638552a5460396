using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;

namespace SOLRELIO.Tests
{
    /// <summary>A client device over in-memory values and definitions, for the 001 tests.</summary>
    class FakeClientDevice : IClientDevice
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public readonly Dictionary<string, VariableDefinition> Definitions = new Dictionary<string, VariableDefinition>();
        public readonly Dictionary<string, EnumerationDefinition> Enumerations = new Dictionary<string, EnumerationDefinition>();
        public readonly Dictionary<string, IVariable> Variables = new Dictionary<string, IVariable>();
        public int Reads;

        public OperationMode OperationMode { get { return OperationMode.Online; } }

        public IAsyncResult ReadAsync(OperationContext context, ItemCollection items, DeviceReadCallback callback)
        {
            Reads++;
            var results = new ItemValueResultCollection();
            foreach (Item item in items)
            {
                results.Add(new ItemValueResult(item) { Value = Values[item.Name], StatusCode = StatusCode.Good });
            }
            callback(new ReadResponse(StatusCode.Good, results));
            return Task.CompletedTask;
        }

        public EnumerationDefinition GetEnumeration(string name) { return Enumerations[name]; }

        public VariableDefinition GetVariableDefinition(string name) { return Definitions[name]; }

        public IVariable GetOrCreateVariable(string name)
        {
            IVariable variable;
            if (!Variables.TryGetValue(name, out variable))
            {
                Variables[name] = variable = new FixedVariable(name, this);
            }
            return variable;
        }
    }
}
