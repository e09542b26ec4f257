/*
 * Describes a POST that creates a survey from a template for one data object, sending both GUIDs
 * as fields of a JSON body.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;
using Newtonsoft.Json.Linq;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("type/gwquestionaire")]
	[HttpMethodPost(nameof(PostBody))]
	[HttpHeader("Content-Type", "application/json")]
	public class CreateSurveyRestCall : XrmRestCall
	{
		public GUID DataObjectGuid { get; set; }

		public GUID SurveyTemplateGuid { get; set; }

		public JObject PostBody
		{
			// Built anew on each read from the current GUID properties, which stay settable after
			// construction.
			get { return GeneratePostBody(); }
		}

		public CreateSurveyRestCall(GUID dataObjectGuid, GUID surveyTemplateGuid)
		{
			DataObjectGuid = dataObjectGuid;
			SurveyTemplateGuid = surveyTemplateGuid;
		}

		private JObject GeneratePostBody()
		{
			var jsonObject = new JObject
				{
					["fields"] =
						new JObject
							{
								{ "GWDATAOBJECTGUID", DataObjectGuid.ToString() },
								{ "MASTERCOPYGUID", SurveyTemplateGuid.ToString() }
							}
				};
			return JObject.FromObject(jsonObject);
		}
	}
}
