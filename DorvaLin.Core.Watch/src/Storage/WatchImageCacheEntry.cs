/*
 * Maps two SQLite tables through sqlite-net attributes. The first holds a cached image's bytes and
 * hash under a unique image id. The second is a link table whose rows pair an image id with a page
 * id under their own string key.
 */
using System;
using SQLite;

namespace DorvaLin.Core.Watch.Storage
{
    [Table("WatchImageCache")]
    public class WatchImageCacheEntry
    {
        [PrimaryKey, Column("imageid")]
        public string ImageId { get; set; }

        [Column("hash")]
        public string Hash { get; set; }

        [Column("image")]
        public byte[] Image { get; set; }

        [Column("flagged")]
        public bool Flagged { get; set; }

        [Column("timestamp"), NotNull]
        public DateTime Timestamp { get; set; }
    }

    [Table("ImagePageReference")]
    public class WatchImagePageReference
    {
        [Column("id"), PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Both link columns are indexed, so lookups by image or by page avoid full scans.
        /// </summary>
        [Column("imageid"), Indexed]
        public string ImageId { get; set; }

        [Column("pageid"), Indexed]
        public string PageId { get; set; }

        [Column("flagged")]
        public bool Flagged { get; set; }
    }
}
