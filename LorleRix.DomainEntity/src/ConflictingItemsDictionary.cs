/*
 * Maps each GUID to a list of data objects and serializes through its own converter.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(ConflictingItemsDictionaryConverter))]
    public class ConflictingItemsDictionary : Dictionary<GUID, DataObjectList>
    {
        public ConflictingItemsDictionary() : base()
        {
        }
    }
}
