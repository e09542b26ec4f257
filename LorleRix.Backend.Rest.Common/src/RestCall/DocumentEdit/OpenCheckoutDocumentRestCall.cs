/*
 * Document checkout download that adds the lock query flag and uses the shared checkout path and
 * output-file handling.
 */
using VelreRa.Attributes;
using VelreRa.Storage;

namespace LorleRix.Backend.Rest.Common.RestCall.DocumentEdit
{
    [QueryFlag("lock")]
    public class OpenCheckoutDocumentRestCall : CheckoutDocumentRestCallBase
    {
        public OpenCheckoutDocumentRestCall(string guid, ICrossPlatformFile outputFile)
            : base(guid, outputFile)
        {
        }
    }
}
