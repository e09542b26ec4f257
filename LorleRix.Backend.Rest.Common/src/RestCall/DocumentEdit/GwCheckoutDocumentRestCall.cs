/*
 * Document checkout download that adds read-only=false to the query and uses the shared checkout
 * path and output-file handling.
 */
using VelreRa.Attributes;
using VelreRa.Storage;

namespace LorleRix.Backend.Rest.Common.RestCall.DocumentEdit
{
    [QueryParameter("read-only", "false")]
    public class GwCheckoutDocumentRestCall : CheckoutDocumentRestCallBase
    {
        public GwCheckoutDocumentRestCall(string guid, ICrossPlatformFile outputFile)
            : base(guid, outputFile)
        {
        }
    }
}
