/*
 * Requests a document's file by its Gguid and hands the output file to the XrmFileRestCall base.
 */
using VelreRa.Attributes;
using VelreRa.Storage;
using LorleRix.Backend.Rest.Common.RestCall.Base;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("type/document/{Gguid}/file")]
    public class DownloadDocumentRestCall : XrmFileRestCall
    {
        private string Gguid { get; }

        public DownloadDocumentRestCall(string gguid, ICrossPlatformFile outputFile) : base(outputFile)
        {
            Gguid = gguid;
        }
    }
}
