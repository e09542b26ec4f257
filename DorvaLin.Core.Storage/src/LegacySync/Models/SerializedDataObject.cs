/*
 * Describes one SQLite table row holding an object's serialized content, with its type, search
 * term, optional start and end values, and flags.
 */
using SQLite;

// ReSharper disable InconsistentNaming

namespace DorvaLin.Core.Storage.LegacySync.Models
{
    public class SerializedDataObject : ISerializedDataObject
    {
        [PrimaryKey]
        public string GGUID { get; set; }
        public string ETag { get; set; }
        public string ObjectType { get; set; }
        public string Content { get; set; }
        public string SearchTerm { get; set; }
        public long? StartDate { get; set; }
        public long? EndDate { get; set; }
        public bool StoredForTimeFrame { get; set; }

        /// <summary>
        /// Rows created in code start as true unless the caller sets false.
        /// </summary>
        public bool Favorite { get; set; } = true;
    }
}
