/*
 * Options for a script run: whether core data objects are writable, temporary global name/value
 * pairs, a field list per context item name, and an internal in-app id override.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Scripting
{
    public interface IScriptExecutionOptions
    {

        internal string InAppIdOverride { get; }

        bool CoreDataObjectsWritable { get; }

        IEnumerable<KeyValuePair<string, object>> TemporaryGlobalVariables { get; }

        bool TryGetContextItemFields(string contextItemName, out IReadOnlyCollection<FieldName> fields);

    }
}
