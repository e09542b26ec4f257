/*
 * Requests the survey templates allowed for one record, sending its object type and Guid as query
 * values.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("survey/allowedSurveyTemplate/list")]
  [QueryParameter("object-type", "{ObjectTypeName}")]
  [QueryParameter("gguid", "{Gguid}")]
  public class GetSurveyTemplatesRestCall : XrmRestCall<DataObjectList>
  {
    public string ObjectTypeName { get; set; }

    public string Gguid { get; set; }

    public GetSurveyTemplatesRestCall(ObjectTypeName objectTypeName, GUID gguid)
    {
      // Both arguments reach their string properties through implicit conversions to string.
      ObjectTypeName = objectTypeName;
      Gguid = gguid;
    }
  }
}
