/*
 * Holds an immutable pair of link lists for one save, and Any reports whether there is anything to
 * do.
 */
using System.Collections.Generic;
using System.Linq;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// Links to add and links to remove on the next save.
    /// </summary>
    public class LinkChanges
    {
        public static LinkChanges Empty { get; } = new LinkChanges(Enumerable.Empty<LinkObject>(), Enumerable.Empty<LinkObject>());

        public IReadOnlyCollection<LinkObject> LinksToAdd { get; }

        public IReadOnlyCollection<LinkObject> LinksToRemove { get; }

        public bool Any => LinksToAdd.Any() || LinksToRemove.Any();

        public LinkChanges(IEnumerable<LinkObject> linksToAdd, IEnumerable<LinkObject> linksToRemove)
        {
            // ToList copies each input once, so later changes to the caller's sequence don't leak
            // in and lazy queries aren't run again; a null input throws.
            LinksToAdd = linksToAdd.ToList();
            LinksToRemove = linksToRemove.ToList();
        }
    }
}
