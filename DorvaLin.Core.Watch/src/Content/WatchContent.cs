/*
 * Bundles one content set: the start page id, pages and images, the page and image ids to delete,
 * a timestamp and a partial flag. All properties are get-only and assigned once in the
 * constructor, and the passed sequences are kept as given. Empty supplies a shared default with no
 * content.
 */
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.Watch.Content
{
    public class WatchContent
    {
        public string StartPageId { get; }
        public IEnumerable<WatchPage> Pages { get; }
        public IEnumerable<WatchImage> Images { get; }
        public IEnumerable<string> PageIdsToDelete { get; }
        public IEnumerable<string> ImageIdsToDelete { get; }
        public System.DateTime Timestamp { get; }
        public bool IsPartial { get; }

        public WatchContent(string startPageId, IEnumerable<WatchPage> pages, IEnumerable<WatchImage> images, IEnumerable<string> pageIdsToDelete, IEnumerable<string> imageIdsToDelete, System.DateTime timestamp, bool isPartial)
        {
            StartPageId = startPageId;
            Pages = pages;
            Images = images;
            PageIdsToDelete = pageIdsToDelete;
            ImageIdsToDelete = imageIdsToDelete;
            Timestamp = timestamp;
            IsPartial = isPartial;
        }

        /// <summary>
        /// Created once and shared: an empty start id, four empty sequences, DateTime.MinValue as
        /// timestamp and IsPartial false.
        /// </summary>
        public static WatchContent Empty { get; } = new WatchContent(string.Empty, Enumerable.Empty<WatchPage>(), Enumerable.Empty<WatchImage>(), Enumerable.Empty<string>(), Enumerable.Empty<string>(), System.DateTime.MinValue, false);
    }
}
