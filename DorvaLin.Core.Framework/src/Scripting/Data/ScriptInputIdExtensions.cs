/*
 * Interprets script input ids, treating ids that start with "$" as special markers and all other
 * non-empty ids as field names. Enumerate drives optional callbacks for field names and for the
 * "$permissions" marker. The other two helpers apply the same filtering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Scripting.Data
{
    public static class ScriptInputIdExtensions
    {
        /// <summary>
        /// Ids are processed in order and a duplicate fires its callback again, so
        /// permissionCallback can run more than once.
        /// </summary>
        public static void Enumerate(this ScriptInputsProperty.ScriptInputIdCollection inputIds, Action<FieldName> fieldNameCallback = null, Action permissionCallback = null)
        {
            foreach (string scriptInputId in inputIds)
            {
                if (string.IsNullOrEmpty(scriptInputId))
                {
                    continue;
                }

                // The comparison is case-insensitive, so "$PERMISSIONS" also fires the permission
                // callback; any other id starting with "$" is dropped without notice.
                if (scriptInputId.StartsWith("$", StringComparison.OrdinalIgnoreCase))
                {
                    if (scriptInputId.Equals("$permissions", StringComparison.OrdinalIgnoreCase) && permissionCallback != null)
                    {
                        permissionCallback();
                    }

                    continue;
                }

                if (fieldNameCallback != null)
                {
                    fieldNameCallback((FieldName)scriptInputId);
                }
            }
        }

        public static IEnumerable<FieldName> GetFieldNamesOnly(this ScriptInputsProperty.ScriptInputIdCollection inputIds)
        {
            // Same filter as Enumerate, but evaluated lazily and without any handling of
            // "$permissions".
            return inputIds.Where(inputId => !string.IsNullOrEmpty(inputId) && !inputId.StartsWith("$", StringComparison.OrdinalIgnoreCase)).Select(inputId => (FieldName)inputId);
        }

        public static DependentDataReferences ToDependentDataReferences(this ScriptInputsProperty.ScriptInputIdCollection inputIds)
        {
            var inputFields = new List<FieldName>();
            bool permissionsIncluded = false;

            // Duplicate field ids become duplicate entries in inputFields.
            inputIds.Enumerate(fieldName => inputFields.Add(fieldName), () => permissionsIncluded = true);

            // Returns the shared Empty instance when there are neither fields nor a permissions
            // marker.
            if (!inputFields.Any() && !permissionsIncluded)
            {
                return DependentDataReferences.Empty;
            }

            return new DependentDataReferences(inputFields, permissionsIncluded);
        }
    }
}
