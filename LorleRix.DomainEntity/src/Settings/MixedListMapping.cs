using Newtonsoft.Json;

namespace LorleRix.DomainEntity.Settings
{
    /// <summary>
    /// How records of one object type appear in the mixed dossier list: the summary expressions
    /// of keyword and plus info, and the fields of sort date and document extension.
    /// </summary>
    public class MixedListMapping
    {
        [JsonProperty("keyword")]
        public string Keyword { get; set; }

        [JsonProperty("plusInfo")]
        public string PlusInfo { get; set; }

        [JsonProperty("sortDate")]
        public FieldName SortDate { get; set; }

        [JsonProperty("documentExtension")]
        public FieldName DocumentExtension { get; set; }
    }
}
