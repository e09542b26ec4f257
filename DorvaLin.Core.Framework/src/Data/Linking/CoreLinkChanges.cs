/*
 * An immutable pair of the links that were added and the links that were removed. Null inputs
 * become empty collections.
 */
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.Framework.Data.Linking
{
    internal class CoreLinkChanges : ICoreLinkChanges
    {
        /// <summary>
        /// Built from two nulls, which become empty arrays, so Any is false.
        /// </summary>
        public static CoreLinkChanges Empty { get; } = new CoreLinkChanges(null, null);

        public bool Any => Added.Any() || Removed.Any();
        public IReadOnlyCollection<ICoreLink> Added { get; }
        public IReadOnlyCollection<ICoreLink> Removed { get; }

        public CoreLinkChanges(IEnumerable<ICoreLink> addedLinks, IEnumerable<ICoreLink> removedLinks)
        {
            IReadOnlyCollection<ICoreLink> CreateCollection(IEnumerable<ICoreLink> links)
            {
                // Non-null input is copied into a new list. Later changes to the source sequence
                // therefore do not show in this object.
                return links == null ? new ICoreLink[0] : new List<ICoreLink>(links);
            }
            Added = CreateCollection(addedLinks);
            Removed = CreateCollection(removedLinks);
        }
    }
}
