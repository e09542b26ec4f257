/*
 * Maps two SQLite tables through sqlite-net attributes. The first holds a page's content as text
 * under a unique page id. The second is a link table pairing a source page id with a target page
 * id under its own string key.
 */
using System;
using SQLite;

namespace DorvaLin.Core.Watch.Storage
{
    [Table("WatchPageCache")]
    public class WatchPageCacheEntry
    {
        [PrimaryKey, Column("pageid")]
        public string PageId { get; set; }

        [Column("page")]
        public string Page { get; set; }

        [Column("flagged")]
        public bool Flagged { get; set; }

        [Column("timestamp"), NotNull]
        public DateTime Timestamp { get; set; }
    }

    [Table("PageNavigationReference")]
    public class WatchPageNavigationReference
    {
        [Column("id"), PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Both ends are indexed, so links can be queried efficiently from either page.
        /// </summary>
        [Column("sourceid"), Indexed]
        public string SourcePageId { get; set; }

        [Column("targetid"), Indexed]
        public string TargetPageId { get; set; }

        [Column("flagged")]
        public bool Flagged { get; set; }
    }
}
