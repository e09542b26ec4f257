/*
 * Describes a request for a single data object by type and guid, with options set through
 * properties before sending. The boolean flags map to query flags by property name. Each
 * permission option sends "true" only when set and null otherwise. The field list is joined with
 * commas, or sent as an empty string when absent, and an ETag can be attached for a conditional
 * request.
 */
using System.Collections.Generic;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ObjectType}/{Gguid}")]
    [QueryFlag("tag-as-recently-used", nameof(TagAsRecentlyUsed))]
    [QueryFlag("include-maxjournalid", nameof(IncludeMaxJournalId))]
    [QueryFlag("isfavorite", nameof(IncludeIsFavorite))]
    [QueryParameter("include-permissions", "{IncludePermissionsValue}")]
    [QueryParameter("include-syncrecord-permissions", "{IncludeSyncRecordPermissionsValue}")]
    [QueryParameter("fields", "{FieldsAsList}")]
    public class GetDataObjectRestCall : XrmRestCall<DataObject>, IETagRestCall
    {
        public GetDataObjectRestCall(string objectType, string gguid)
        {
            ObjectType = objectType;
            Gguid = gguid;
        }

        private string ObjectType { get; }
        private string Gguid { get; }

        public bool TagAsRecentlyUsed { get; set; }
        public bool IncludeMaxJournalId { get; set; }
        public bool IncludeIsFavorite { get; set; }
        public bool IncludePermissions { get; set; }
        private string IncludePermissionsValue => IncludePermissions ? "true" : null;

        public bool IncludeSyncRecordPermissions { get; set; }
        private string IncludeSyncRecordPermissionsValue => IncludeSyncRecordPermissions ? "true" : null;
        public IEnumerable<FieldName> Fields { get; set; }
        private string FieldsAsList => Fields != null ? string.Join(",", Fields) : string.Empty;

        public string IfNoneMatchEtag { get; set; }
    }
}
