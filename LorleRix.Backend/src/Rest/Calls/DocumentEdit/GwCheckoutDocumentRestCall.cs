/*
 * Downloads a document's file into outputFile through the base class's type/document path, adding
 * the query parameter read-only=false.
 */
using VelreRa.Storage;
using LorleRix.Backend.Rest.Attributes;

namespace LorleRix.Backend.Rest.Calls.DocumentEdit
{
    [QueryParameter("read-only", "false")]
    public class GwCheckoutDocumentRestCall : CheckoutDocumentRestCallBase
    {
        public GwCheckoutDocumentRestCall(string guid, ICrossPlatformFile outputFile) : base(guid, outputFile)
        {
        }
    }
}
