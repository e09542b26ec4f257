/*
 * Sends a DELETE to the lock resource of a document's file, with the document GUID converted to
 * its string form for the path.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall.DocumentEdit
{
    [RestPath("type/document/{DocumentGuid}/file/lock")]
    [HttpMethodDelete]
    public class DiscardDocumentEditRestCall : XrmRestCall
    {
        public DiscardDocumentEditRestCall(GUID documentGuid)
        {
            DocumentGuid = (string)documentGuid;
        }

        private string DocumentGuid { get; }
    }
}
