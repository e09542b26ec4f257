/*
 * Collects the field descriptions of one object type in a dictionary keyed by field name, filled
 * once by the constructor. GetFieldDescription throws a FieldNotFoundException for an unknown
 * name, and TryGetFieldDescription reports the same case by returning false. Enumerating a schema
 * yields the stored descriptions. The ETag travels with the instance, and JSON handling is done by
 * SchemaConverter.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity.Schema
{
    [JsonConverter(typeof(SchemaConverter))]
    public class Schema : IEnumerable<FieldDescription>, IETagObject
    {
        public string ETag { get; set; }

        /// <summary>
        /// Virtual and get-only, so only the constructor or a subclass override supplies it; it is
        /// also the name shown in the not-found message.
        /// </summary>
        public virtual ObjectTypeName ObjectTypeName { get; }

        private readonly Dictionary<FieldName, FieldDescription> _descriptions =
            new Dictionary<FieldName, FieldDescription>();

        public int FieldDescriptionCount => _descriptions.Count;

        public Schema(ObjectTypeName objectTypeName, [NotNull] IEnumerable<FieldDescription> fieldDescriptions)
        {
            ObjectTypeName = objectTypeName;
            // The sequence is enumerated right away, so passing null throws here rather than
            // leaving an empty schema.
            StoreDescriptions(fieldDescriptions);
        }

        private void StoreDescriptions(IEnumerable<FieldDescription> fieldDescriptions)
        {
            foreach (var description in fieldDescriptions)
            {
                // The indexer overwrites existing entries, so for duplicate names the last
                // description wins, e.g. two descriptions named A leave only the second.
                _descriptions[description.FieldName] = description;
            }
        }

        [NotNull]
        public FieldDescription GetFieldDescription(FieldName fieldName)
        {
            try
            {
                return _descriptions[fieldName];
            }
            catch (KeyNotFoundException)
            {
                // The dictionary's KeyNotFoundException is replaced with a domain exception that
                // names both the schema's object type and the missing field.
                throw new FieldNotFoundException(ObjectTypeName.ToString(), (string)fieldName);
            }
        }

        public virtual bool TryGetFieldDescription(FieldName fieldName, out FieldDescription fieldDescription)
            => _descriptions.TryGetValue(fieldName, out fieldDescription);
        
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Enumeration goes over the dictionary's values only, so each field name yields at most
        /// one description.
        /// </summary>
        public IEnumerator<FieldDescription> GetEnumerator() => _descriptions.Values.GetEnumerator();
    }

    /// <summary>
    /// Its message embeds both names, e.g. object type X and field Y give "The 'X'-schema does not
    /// contain 'Y'!".
    /// </summary>
    public class FieldNotFoundException : System.Exception
    {
        public FieldNotFoundException(string objectType, string fieldName) : base("The '" + objectType + "'-schema does not contain '" + fieldName + "'!")
        {
        }
    }
}
