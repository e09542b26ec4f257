/*
 * Describes a sync permission owner, and the attribute makes Json.NET use
 * SyncPermissionOwnerConverter for it. Guid and Type are read-only.
 */
using Newtonsoft.Json;
using LorleRix.DomainEntity.EntityConverter;

namespace LorleRix.DomainEntity
{
    
    [JsonConverter(typeof(SyncPermissionOwnerConverter))]
    public interface ISyncPermissionOwner
    {
        GUID Guid { get; }
        SyncPermissionOwnerType Type { get; }
        string DisplayName { get; set; }
        string EmailAddress { get; set; }
        InvitationStatus InvitationStatus { get; set; }
        bool IsRequired { get; set; }
    }
}
