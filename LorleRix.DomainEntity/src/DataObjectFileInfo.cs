/*
 * Holds a file's identifier and file name, mapped to the JSON keys ID and FileName.
 */
using Newtonsoft.Json;

namespace LorleRix.DomainEntity
{
    public class DataObjectFileInfo
    {
        [JsonProperty(PropertyName = "ID")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "FileName")]
        public string FileName { get; set; }
    }
}
