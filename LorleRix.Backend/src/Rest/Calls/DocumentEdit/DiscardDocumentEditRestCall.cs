/*
 * Sends a DELETE to the lock sub-resource of a document's file; the GUID is cast to a string so it
 * can fill the {DocumentGuid} path placeholder.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls.DocumentEdit
{
    [RestPath("type/DOCUMENT/{DocumentGuid}/file/lock")]
    [HttpMethodDelete]
    public class DiscardDocumentEditRestCall : XrmRestCall
    {
        private string DocumentGuid { get; }

        public DiscardDocumentEditRestCall(GUID documentGuid)
        {
            DocumentGuid = (string)documentGuid;
        }
    }
}
