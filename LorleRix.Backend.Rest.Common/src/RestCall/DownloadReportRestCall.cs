/*
 * Requests the list view of a report by its Gguid and hands the output file to the XrmFileRestCall
 * base.
 */
using VelreRa.Attributes;
using VelreRa.Storage;
using LorleRix.Backend.Rest.Common.RestCall.Base;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("type/REPORT/view/{Gguid}/list")]
    public class DownloadReportRestCall : XrmFileRestCall
    {
        private string Gguid { get; }

        public DownloadReportRestCall(string gguid, ICrossPlatformFile outputFile) : base(outputFile)
        {
            Gguid = gguid;
        }
    }
}
