/*
 * Holds metadata for each object type, keyed by ObjectTypeName, plus an ETag, and serializes
 * through MetadataConverter.
 */
using System.Collections.Generic;
using VelreRa.Rest;
using Newtonsoft.Json;
using LorleRix.DomainEntity.EntityConverter;

namespace LorleRix.DomainEntity
{
	[JsonConverter(typeof(MetadataConverter))]
	public class Metadata : IETagObject
	{
		private readonly IDictionary<ObjectTypeName, ObjectTypeMetadata> _types = new Dictionary<ObjectTypeName, ObjectTypeMetadata>();

		public IEnumerable<ObjectTypeName> ObjectTypeNames => _types.Keys;

		public string ETag { get; set; }

		public ObjectTypeMetadata this[ObjectTypeName objectTypeName]
		{
			// Like any Dictionary lookup, this throws for an unknown name; use
			// TryGetObjectTypeMetadata to get false instead.
			get => _types[objectTypeName];
			// Adds a new entry or replaces the existing one.
			set => _types[objectTypeName] = value;
		}

		public bool TryGetObjectTypeMetadata(ObjectTypeName objectTypeName, out ObjectTypeMetadata objectTypeMetadata)
		{
			return _types.TryGetValue(objectTypeName, out objectTypeMetadata);
		}
	}
}
