/*
 * Holds the GUIDs that failed, starting as an empty array rather than null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(FailedGuidListConverter))]
    public class FailedGuidList
    {
        public IReadOnlyCollection<GUID> FailedGuids { get; set; } = new GUID[0];
    }
}
