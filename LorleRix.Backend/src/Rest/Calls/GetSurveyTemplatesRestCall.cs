/*
 * Describes a GET of the survey templates allowed for one record, which is given by its object
 * type and gguid. Both are sent as query parameters.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("survey/allowedSurveyTemplate/list")]
	[QueryParameter("object-type", "{ObjectTypeName}")]
	[QueryParameter("gguid", "{Gguid}")]
	public class GetSurveyTemplatesRestCall : XrmRestCall<DataObjectList>
	{
		public string ObjectTypeName { get; set; }
		public string Gguid { get; set; }

		/// <summary>
		/// Both typed arguments are stored as strings through their conversions to string.
		/// </summary>
		public GetSurveyTemplatesRestCall(ObjectTypeName objectTypeName, GUID gguid)
		{
			ObjectTypeName = objectTypeName;
			Gguid = gguid;
		}
	}
}
