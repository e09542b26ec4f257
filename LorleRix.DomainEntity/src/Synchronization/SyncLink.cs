/*
 * One link record to sync. It joins a left object (guid1, objectType1, role1) to a right object
 * (guid2, objectType2, role2), and Direction is written as the enum's name, not its number.
 */
using System;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity.Synchronization
{
    public class SyncLink
    {
        public string Guid { get; set; }
        public string Attribute { get; set; }

        [JsonProperty(PropertyName = "direction")]
        [JsonConverter(typeof(StringEnumConverter))]
        public LinkTableDirection Direction { get; set; }

        [JsonProperty(PropertyName = "guid1")]
        public GUID LeftGuid { get; set; }

        [JsonProperty(PropertyName = "objectType1")]
        public ObjectTypeName LeftObjectTypeName { get; set; }

        [JsonProperty(PropertyName = "role1")]
        public string LeftRole { get; set; }

        [JsonProperty(PropertyName = "guid2")]
        public GUID RightGuid { get; set; }

        [JsonProperty(PropertyName = "objectType2")]
        public ObjectTypeName RightObjectTypeName { get; set; }

        [JsonProperty(PropertyName = "role2")]
        public string RightRole { get; set; }
    }
}
