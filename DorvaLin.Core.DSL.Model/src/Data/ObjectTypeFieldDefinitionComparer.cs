/*
 * Treats two field definitions as equal when their names match as strings, and logs a warning
 * whenever it finds such a pair. SetFields uses it to drop duplicates and keep the first.
 */
using System.Collections.Generic;
using VelreRa.Logging;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Data
{
    public class ObjectTypeFieldDefinitionComparer: IEqualityComparer<FieldDefinition>
    {
        /// <summary>
        /// The only instance; the private constructor prevents others.
        /// </summary>
        public static readonly ObjectTypeFieldDefinitionComparer Default = new ObjectTypeFieldDefinitionComparer();

        private static readonly ILogger s_Logger = LogManager.Get<ObjectTypeFieldDefinitionComparer>();

        private ObjectTypeFieldDefinitionComparer()
        { }

        public bool Equals(FieldDefinition x, FieldDefinition y)
        {
            // Names are compared through their string form, so the match is exact and
            // case-sensitive.
            var result = ((string) x.FieldName) == ((string) y.FieldName);
            if (result)
            {
                s_Logger.Warn($"There are duplicate field names. Found two definitions for '{x.FieldName}'" +
                              $"[type '{x.FieldType}' and caption '{x.Caption}', " +
                              $"type '{y.FieldType}' and caption '{y.Caption}']." +
                              " The first one is chosen.");
            }
            return result;
        }

        public int GetHashCode(FieldDefinition obj)
        {
            // A null definition or name hashes to 0.
            return obj?.FieldName?.GetHashCode() ?? 0;
        }
    }
}
