/*
 * Carries the settings for one script evaluation: an app-id override, a flag for writable data
 * objects, temporary global variables and per-context-item field lists. Both dictionaries are
 * created only on their first write, so before that, reads give an empty sequence or no match.
 * Clone makes a shallow copy of both dictionaries, so sets on the copy never reach the source.
 * ScriptCoreDataObjectWrapperContext depends on that copy.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Scripting
{
    public class ScriptExecutionOptions : IScriptExecutionOptions
    {
        /// <summary>
        /// One shared instance, exposed only through the interface.
        /// </summary>
        public static IScriptExecutionOptions Default { get; } = new ScriptExecutionOptions();

        private Dictionary<string, object> _temporaryGlobalVariables;
        private Dictionary<string, IReadOnlyCollection<FieldName>> _contextItemFields;

        public string InAppIdOverride { get; internal set; }

        public bool CoreDataObjectsWritable { get; set; }

        /// <summary>
        /// Returns an empty sequence, not null, while no variable has been set.
        /// </summary>
        public IEnumerable<KeyValuePair<string, object>> TemporaryGlobalVariables =>
            _temporaryGlobalVariables ?? (IEnumerable<KeyValuePair<string, object>>)Enumerable.Empty<KeyValuePair<string, object>>();

        public void SetTemporaryGlobalVariable(string name, object value)
        {
            if (_temporaryGlobalVariables == null)
            {
                _temporaryGlobalVariables = new Dictionary<string, object>();
            }

            // Setting a name that is already present replaces its earlier value.
            _temporaryGlobalVariables[name] = value;
        }

        public void SetContextItemFields(string contextItemName, IEnumerable<FieldName> fields)
        {
            if (_contextItemFields == null)
            {
                _contextItemFields = new Dictionary<string, IReadOnlyCollection<FieldName>>();
            }

            // The fields are copied into a new list, so later changes to the caller's sequence are
            // not seen; a null sequence makes the List constructor throw ArgumentNullException.
            _contextItemFields[contextItemName] = new List<FieldName>(fields);
        }

        public bool TryGetContextItemFields(string contextItemName, out IReadOnlyCollection<FieldName> fields)
        {
            // Returns true only when a stored list is found; otherwise fields is set to null.
            if (_contextItemFields == null ||
                !_contextItemFields.TryGetValue(contextItemName, out fields))
            {
                fields = null;
            }

            return fields != null;
        }

        internal ScriptExecutionOptions Clone()
        {
            return new ScriptExecutionOptions
            {
                InAppIdOverride = InAppIdOverride,
                CoreDataObjectsWritable = CoreDataObjectsWritable,
                _temporaryGlobalVariables = CloneDictionary(_temporaryGlobalVariables),
                _contextItemFields = CloneDictionary(_contextItemFields)
            };
        }

        /// <summary>
        /// Copies only the entries; the values themselves, such as field lists and variable
        /// objects, are shared with the source.
        /// </summary>
        internal static Dictionary<string, T> CloneDictionary<T>(Dictionary<string, T> dictionary)
        {
            if (dictionary == null)
            {
                return null;
            }

            return new Dictionary<string, T>(dictionary);
        }
    }
}
