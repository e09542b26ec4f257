/*
 * Requests a report generated from a template for one data object, naming both by Gguid. The
 * output file goes to the XrmFileRestCall base.
 */
using VelreRa.Attributes;
using VelreRa.Storage;
using LorleRix.Backend.Rest.Common.RestCall.Base;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("/type/report/template/{DataObjectGguid}/{TemplateGguid}")]
    public class GenerateReportRestCall : XrmFileRestCall
    {
        public string DataObjectGguid { get; }

        public string TemplateGguid { get; }

        public GenerateReportRestCall(string dataObjectGuid, string templateGuid, ICrossPlatformFile outputFile) : base(outputFile)
        {
            DataObjectGguid = dataObjectGuid;
            TemplateGguid = templateGuid;
        }
    }
}
