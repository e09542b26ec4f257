/*
 * Contract for a record. It takes fields from IXrmObject, identity from IReferableObject and an
 * ETag from IETagObject, and adds permissions, foreign edit and sync permission, a journal id, a
 * favourite flag and a writable flag. ForeignEditPermission and SyncPermission each raise their
 * own change event, and Newtonsoft serializes the interface through DataObjectConverter.
 */
namespace LorleRix.DomainEntity
{
    using VelreRa;
    using VelreRa.Collection;
    using VelreRa.Storage;

    using Newtonsoft.Json;

    using LorleRix.DomainEntity.Converters;

    [JsonConverter(typeof(DataObjectConverter))]
    public interface IDataObject : IXrmObject, IReferableObject, IETagObject
    {
        event DataObjectFieldsChangedEventHandler FieldsChanged;

        int ForeignEditPermission { get; set; }

        event DataObjectParameterChangedEventHandler ForeignEditPermissionChanged;

        IPermissionCollection Permissions { get; }

        SyncPermission SyncPermission { get; set; }

        event DataObjectParameterChangedEventHandler SyncPermissionChanged;

        int? MaxJournalId { get; set; }

        bool IsFavorite { get; set; }

        bool Writable { get; set; }
    }
}
