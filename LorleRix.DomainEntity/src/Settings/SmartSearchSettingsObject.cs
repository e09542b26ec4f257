/*
 * Says whether smart search is active and which object types it covers, read from the JSON names
 * "active" and "objectTypes", along with an ETag.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace LorleRix.DomainEntity.Settings
{
    public class SmartSearchSettingsObject : ISmartSearchSettingsObject, IETagObject
    {
        public const string MetaDataType = "SmartSearchSettings";

        public string ETag { get; set; }

        [JsonProperty(PropertyName = "active")]
        public bool IsActive { get; set; }

        [JsonProperty("objectTypes")]
        public List<ObjectTypeName> ObjectTypes { get; set; } = new List<ObjectTypeName>();
    }
}
