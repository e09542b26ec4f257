using System.Collections.Generic;

namespace LorleRix.DomainEntity.Tagging
{
    /// <summary>
    /// The tag values the user can choose from, with the ETag of the list.
    /// </summary>
    public class UserTagList : List<string>, IETagObject
    {
        public string ETag { get; set; }

        public UserTagList()
        {
        }

        public UserTagList(IEnumerable<string> tags)
            : base(tags)
        {
        }
    }
}
