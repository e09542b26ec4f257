using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    /// <summary>
    /// Rest-Call, um die Liste der verfügbaren Report-Templates von einem XrmServer abzufragen.
    /// </summary>
    [RestPath("type/report/template/{ObjectTypeName}")]
    public class GetReportTemplatesRestCall : XrmRestCall<ReportTemplateList>
    {
        /// <summary>
        /// Der Objekttyp.
        /// </summary>
        public string ObjectTypeName { get; }

        /// <summary>
        /// Konstruiert einen neuen GetReportTemplatesRestCall.
        /// </summary>
        /// <param name="objectTypeName">Der Objekttyp, für den die Report-Templates abgerufen werden.</param>
        public GetReportTemplatesRestCall(ObjectTypeName objectTypeName)
        {
            // Stored as a string to fill the {ObjectTypeName} path segment.
            ObjectTypeName = (string) objectTypeName;
        }
    }
}
