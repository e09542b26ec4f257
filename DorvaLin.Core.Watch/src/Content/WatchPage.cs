/*
 * Describes one page by id, optional hash, its items and optional focus conditions. The three
 * constructors differ only in how much they set: Hash stays null with the first, and focus
 * conditions are set only by the last. FocusConditions never returns null.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Watch.Content.Focus;
using DorvaLin.Core.Watch.Content.PageItem;

namespace DorvaLin.Core.Watch.Content
{
    public class WatchPage
    {
        /// <summary>
        /// Stays null unless the four-argument constructor receives a non-null sequence.
        /// </summary>
        private IEnumerable<WatchPageFocusCondition> _focusConditions;

        public string Id { get; }
        public string Hash { get; }
        public IEnumerable<IWatchPageItem> PageItems { get; }
        /// <summary>
        /// A null backing field reads as an empty sequence, so callers can enumerate without a null
        /// check.
        /// </summary>
        public IEnumerable<WatchPageFocusCondition> FocusConditions => _focusConditions ?? Enumerable.Empty<WatchPageFocusCondition>();

        /// <summary>
        /// Hash is left null with this constructor.
        /// </summary>
        public WatchPage(string id, IEnumerable<IWatchPageItem> pageItems)
        {
            Id = id;
            PageItems = pageItems;
        }

        public WatchPage(string id, string hash, IEnumerable<IWatchPageItem> pageItems)
        {
            Id = id;
            Hash = hash;
            PageItems = pageItems;
        }

        /// <summary>
        /// Passing null for focusConditions is allowed; FocusConditions then yields an empty
        /// sequence.
        /// </summary>
        public WatchPage(string id, string hash, IEnumerable<IWatchPageItem> pageItems, IEnumerable<WatchPageFocusCondition> focusConditions)
        {
            Id = id;
            Hash = hash;
            PageItems = pageItems;
            _focusConditions = focusConditions;
        }
    }
}
