/*
 * Base for document checkout downloads: the file of the document whose Guid fills the path is
 * written to the given output file.
 */
using VelreRa.Attributes;
using VelreRa.Storage;
using LorleRix.Backend.Rest.Common.RestCall.Base;

namespace LorleRix.Backend.Rest.Common.RestCall.DocumentEdit
{
    [RestPath("type/document/{Guid}/file")]
    public abstract class CheckoutDocumentRestCallBase : XrmFileRestCall
    {
        protected CheckoutDocumentRestCallBase(string guid, ICrossPlatformFile outputFile)
            : base(outputFile)
        {
            Guid = guid;
        }

        private string Guid { get; }
    }
}
