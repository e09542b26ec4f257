/*
 * Requests the report templates for one object type. The type name is converted to a string for
 * the path placeholder.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("/type/report/template/{ObjectTypeName}")]
  public class GetReportTemplatesRestCall : XrmRestCall<ReportTemplateList>
  {
    public string ObjectTypeName { get; }

    public GetReportTemplatesRestCall(ObjectTypeName objectTypeName)
    {
      ObjectTypeName = objectTypeName;
    }
  }
}
