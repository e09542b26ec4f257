using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Tagging;

namespace LorleRix.Backend
{
    /// <summary>
    /// The smart tags the server returns for a search or a record, with the ETag of that answer.
    /// </summary>
    public class SmartTagList : List<SmartTag>, IETagObject
    {
        public string ETag { get; set; }
    }
}
