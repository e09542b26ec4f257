/*
 * Describes a paged request for the journal entries of one data object on the api/v1 interface.
 * Page defaults to 1 and page size to 100. The type name and guid are stored as strings for the
 * path placeholders.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Journal;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ObjectType}/{Guid}/journal")]
    [RestServerInterfaceVersion("api/v1")]
    [QueryParameter("page", "{Page}")]
    [QueryParameter("page-size", "{EntriesPerPage}")]
    public class GetDataObjectJournalRestCall : XrmRestCall<JournalEntries>
    {
        public GetDataObjectJournalRestCall(ObjectTypeName objectTypeName, GUID guid, int page = 1, int entriesPerPage = 100)
        {
            ObjectType = objectTypeName;
            Guid = guid;
            Page = page;
            EntriesPerPage = entriesPerPage;
        }

        public string ObjectType { get; }
        public string Guid { get; }
        public int Page { get; }
        public int EntriesPerPage { get; }
    }
}
