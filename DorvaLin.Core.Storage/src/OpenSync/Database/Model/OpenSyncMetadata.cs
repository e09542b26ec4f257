using SQLite;

namespace DorvaLin.Core.Storage.OpenSync.Database.Model
{
    [Table(TableName)]
    public class OpenSyncMetadata
    {
        public const string TableName = "metadata";

        public const string SyncIdKey = "syncId";

        public const string LastSyncTime = "lastSyncTime";

        public const string DatabaseVersion = "databaseVersion";

        public const string SearchColumnObjectTypeNames = "searchColumnObjectTypeNames";

        public const string SyncConfiguration = "syncConfiguration";

        /// <summary>
        /// For example, "ACCOUNT" gives the key "searchColumns_ACCOUNT".
        /// </summary>
        public static string SearchColumns(string objectTypeName)
        {
            return "searchColumns_" + objectTypeName;
        }

        /// <summary>
        /// The key is the primary key, so each setting holds one value.
        /// </summary>
        [PrimaryKey]
        [Column("key")]
        public string Key
        {
            get;
            set;
        }

        [Column("value")]
        public string Value
        {
            get;
            set;
        }
    }
}
