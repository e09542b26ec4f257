/*
 * Mutable result of a smart search, filled by SmartSearchResultConverter: the matching data
 * objects plus the Count, NumHits and NumPages counters.
 */
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;
using JetBrains.Annotations;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(SmartSearchResultConverter))]
    [PublicAPI]
    public class SmartSearchResult
    {
        public int Count { get; set; }
        public IDataObjectList Results { get; set; }
        public int NumHits { get; set; }
        public int NumPages { get; set; }
    }
}
