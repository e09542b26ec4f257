/*
 * A list of tag strings that also carries an ETag; JSON goes through TagListConverter.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(TagListConverter))]
    public class TagList : List<string>, IETagObject
    {
        public string ETag { get; set; }
    }
}
