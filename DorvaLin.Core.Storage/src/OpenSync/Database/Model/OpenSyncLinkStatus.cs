namespace DorvaLin.Core.Storage.OpenSync.Database.Model
{
    public enum OpenSyncLinkStatus
    {
        /// <summary>
        /// Status kept per link in the local database.
        /// </summary>
        Unchanged, // downloaded links are always unchanged
        Added,
        Deleted, // currently not supported
        Technical // downloaded micro_data_object_otr_link entries are considered technical
    }
}
