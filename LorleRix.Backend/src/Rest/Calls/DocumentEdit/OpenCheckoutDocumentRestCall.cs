/*
 * Downloads a document's file into outputFile through the base class's type/document path, adding
 * a "lock" query flag to the request.
 */
using VelreRa.Storage;
using LorleRix.Backend.Rest.Attributes;

namespace LorleRix.Backend.Rest.Calls.DocumentEdit
{
    [QueryFlag("lock")]
    public class OpenCheckoutDocumentRestCall : CheckoutDocumentRestCallBase
    {
        public OpenCheckoutDocumentRestCall(string guid, ICrossPlatformFile outputFile) : base(guid, outputFile)
        {
        }
    }
}
