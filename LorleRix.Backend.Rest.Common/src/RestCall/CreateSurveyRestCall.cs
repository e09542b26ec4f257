/*
 * Creates a survey from a template for a data object by POSTing a JSON body that holds both ids
 * under "fields".
 */
using VelreRa.Attributes;
using VelreRa.Rest;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("type/gwquestionaire")]
    [HttpMethodPost(nameof(PostBody))]
    public class CreateSurveyRestCall : XrmRestCall
    {
        public GUID DataObjectGuid { get; set; }

        public GUID SurveyTemplateGuid { get; set; }

        /// <summary>
        /// Rebuilt by GeneratePostBody on every read, so changes to the two GUID properties after
        /// construction show up in the body.
        /// </summary>
        public JObject PostBody => GeneratePostBody();

        public CreateSurveyRestCall(GUID dataObjectGuid, GUID surveyTemplateGuid)
        {
            DataObjectGuid = dataObjectGuid;
            SurveyTemplateGuid = surveyTemplateGuid;
        }

        JObject GeneratePostBody()
        {
            var apiPostBody = new JObject();
            // The body has the shape {"fields": {"GWDATAOBJECTGUID": ..., "MASTERCOPYGUID": ...}},
            // with each GUID written as its ToString text.
            apiPostBody.Add("fields", new JObject
            {
                { "GWDATAOBJECTGUID",  DataObjectGuid.ToString() },
                { "MASTERCOPYGUID", SurveyTemplateGuid.ToString()},
            });

            return JObject.FromObject(apiPostBody);
        }
    }
}
