using Newtonsoft.Json;

namespace LorleRix.DomainEntity.Property
{
    /// <summary>
    /// Server properties (configuration values) of the requested groups, with the ETag of the
    /// answer: {"properties": [{"group", "key", "value"}, ...]}.
    /// </summary>
    public class ServerProperties : IETagObject
    {
        public string ETag { get; set; }

        [JsonProperty("properties")]
        public ServerProperty[] Properties { get; set; } = new ServerProperty[0];
    }

    /// <summary>
    /// One configuration value of the server, addressed by group and key.
    /// </summary>
    public class ServerProperty
    {
        [JsonProperty("group")]
        public string Group { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
