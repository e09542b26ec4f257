using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorleRix.DomainEntity.Tagging
{
    /// <summary>
    /// A tag of a record: {"type": "user"|"aia"|"thirdparty", "value", "source", "category",
    /// "description", "url", "iconId"}.
    /// </summary>
    public class SmartTag
    {
        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public SmartTagType Type { get; }

        [JsonProperty("value")]
        public string Value { get; }

        [JsonProperty("source")]
        public string Source { get; }

        [JsonProperty("category")]
        public string Category { get; }

        [JsonProperty("description")]
        public string Description { get; }

        [JsonProperty("url")]
        public string Url { get; }

        /// <summary>
        /// The id of the tag's icon (tags/icon/{IconId}); set from JSON only.
        /// </summary>
        [JsonProperty("iconId")]
        public string IconId { get; private set; }

        [JsonConstructor]
        public SmartTag(SmartTagType type, string value, string source, string category, string description, string url)
        {
            Type = type;
            Value = value;
            Source = source;
            Category = category;
            Description = description;
            Url = url;
        }
    }
}
