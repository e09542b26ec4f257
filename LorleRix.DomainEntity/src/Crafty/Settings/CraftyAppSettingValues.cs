/*
 * Carries an entity tag, an API version and a string-keyed property map that starts empty,
 * serialized through a dedicated converter.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LorleRix.DomainEntity.Crafty.Settings
{
    [JsonConverter(typeof(CraftyAppSettingValuesConverter))]
    public class CraftyAppSettingValues : IETagObject
    {
        public string ETag { get; set; }
        public string ApiVersion { get; set; }
        public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();
    }
}
