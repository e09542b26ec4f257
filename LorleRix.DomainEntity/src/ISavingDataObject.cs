/*
 * Extends IDataObject with change tracking for saving. It tracks dirty fields and their original
 * values, link additions and removals, added and removed associated records, formatted text
 * contents with ETags, and user tag changes. Each area has a flag for pending changes, accessors
 * for the pending data, and methods to clear or revert it; a string-keyed temporary store sits
 * alongside.
 */
namespace LorleRix.DomainEntity
{
    using System.Collections.Generic;

    using VelreRa.Storage;

    public interface ISavingDataObject : IDataObject
    {
        bool IsDirty { get; }

        bool IsNewDataObject { get; }

        void SetGuid(GUID newGuid);

        IEnumerable<FieldName> DirtyFieldNames { get; }

        void SetReadonlyField(FieldName fieldName, object fieldValue);

        /// <summary>
        /// Returns a field's value from before it became dirty, typed as T.
        /// </summary>
        T GetOriginalField<T>(FieldName fieldName);

        bool IsFieldDirty(FieldName fieldName);

        void RevertDirtyField(FieldName fieldName);

        bool IsFavoriteDirty { get; }

        VelreRa.Data.IStreamProvider StreamProvider { get; set; }

        bool ContainsExchangeSyncPermissions { get; set; }

        bool HasDirtyLinks { get; }

        LinkChanges DirtyLinks { get; }

        void AddLink(LinkObject link);

        void AddLinks(IEnumerable<LinkObject> links);

        void RemoveLink(LinkObject link);

        void RemoveLinks(IEnumerable<LinkObject> links);

        void RevertDirtyLinks();

        bool IsAssociatedRecordListDirty { get; }

        IReadOnlyList<IDataObject> AddedRecords { get; }

        IReadOnlyList<IDataObject> RemovedRecords { get; }

        void ClearAddedRecords();

        void ClearRemovedRecords();

        bool HasDirtyFormattedTextFields { get; }

        IEnumerable<KeyValuePair<FieldName, FileWithETag>> DirtyFormattedTextFields { get; }

        /// <summary>
        /// etag is optional and defaults to null when the caller has none.
        /// </summary>
        void SetFormattedTextFieldContent(FieldName fieldName, ICrossPlatformFile contentFile, string etag = null);

        bool IsFormattedTextFieldDirty(FieldName fieldName);

        void ClearDirtyFormattedTextField(FieldName fieldName);

        void ClearDirtyFormattedTextFields();

        bool HasDirtyUserTags { get; }

        IReadOnlyCollection<string> AddedUserTags { get; }

        IReadOnlyCollection<string> RemovedUserTags { get; }

        void SetAddedUserTags(IEnumerable<string> addedTags);

        void SetRemovedUserTags(IEnumerable<string> removedTags);

        void ClearDirtyUserTags();

        /// <summary>
        /// Values are stored as object under a string key, so callers of GetTemporaryValue must
        /// cast the result themselves.
        /// </summary>
        void SetTemporaryValue(string key, object value);

        object GetTemporaryValue(string key);
    }
}
