/*
 * Describes a POST that commits a duplicated data object, sending the object's JSON and building a
 * tag for it from the response. The path takes the object type and GGUID from the object itself,
 * and the result tag pairs them with the ETag the server returns.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("type/{ObjectTypeName}/duplicate/{Gguid}")]
	[HttpMethodPost("PostBody")]
	[HttpHeader("Content-Type", "application/json; charset=UTF-8")]
	public class CommitDuplicatedDataObjectRestCall : XrmRestCall<DataObjectTag>
	{
		public JObject PostBody
		{
			// Rebuilt from the data object on every read, so later changes to the object are
			// included.
			get { return GeneratePostBody(); }
		}

		public IDataObject DataObject { get; }

		public string ObjectTypeName
		{
			get { return (string)DataObject.ObjectTypeName; }
		}

		public string Gguid
		{
			get { return DataObject.GGUID; }
		}

		public CommitDuplicatedDataObjectRestCall(IDataObject dataObject)
		{
			DataObject = dataObject;
		}

        protected override Task ProcessResponseAsync(Http.HttpResponse httpResponse, RestResponse<DataObjectTag> restResponse)
        {
            string eTag;

            if (httpResponse.Headers.TryGetFirstValue("ETag", out eTag) && !string.IsNullOrEmpty(eTag))
            {
                // Strips the HTTP quote marks, so a header value "abc" with its quotes becomes
                // abc.
                eTag = eTag.Trim('\"');
            }

            restResponse.Entity = new DataObjectTag((ObjectTypeName)ObjectTypeName, (GUID)Gguid, eTag);
            return Task.CompletedTask;

		}

		private JObject GeneratePostBody()
		{
			var jObject = JObject.FromObject(DataObject);
			// Adds the type name only when serialization did not already produce an objectType
			// key.
			if(!jObject.ContainsKey("objectType"))
				jObject.Add("objectType", DataObject.ObjectTypeName.ToString());
			return jObject;
		}
	}
}
