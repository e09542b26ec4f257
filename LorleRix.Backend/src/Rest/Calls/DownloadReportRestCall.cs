/*
 * Downloads the list of a report view, chosen by its Gguid, into the given output file.
 */
using VelreRa.Storage;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;

namespace LorleRix.Backend.Rest.Calls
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
