/*
 * Describes a POST that converts one data object into another object type and returns a tag for
 * the result. The response is read in two steps: a tag read from the response location wins, and
 * only without one is the JSON body parsed for gguid and type, paired with the unquoted ETag. If
 * neither step yields a result, the response entity stays unset.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("type/{SourceObjectTypeName}/{SourceGuid}/convert")]
	[HttpMethodPost]
	[QueryParameter("object-type", "{TargetObjectTypeName}")]
	public class ConvertDataObjectRestCall : XrmRestCall<DataObjectTag>
	{
		public string SourceGuid { get; }

		public string SourceObjectTypeName { get; }

		public string TargetObjectTypeName { get; }

		public ConvertDataObjectRestCall(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName)
		{
			SourceGuid = (string)sourceGuid;
			SourceObjectTypeName = (string)sourceObjectTypeName;
			TargetObjectTypeName = (string)targetObjectTypeName;
		}

		protected override Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<DataObjectTag> restResponse)
		{
			// Passes the target type, not the source type, when reading the location.
			var dataObjectTagFromLocation = ReadDataObjectTagFromResponseLocation(httpResponse, (ObjectTypeName)TargetObjectTypeName);
			if (dataObjectTagFromLocation != null)
			{
				restResponse.Entity = dataObjectTagFromLocation;
				return Task.CompletedTask;
			}

			string eTag;
			if (httpResponse.Headers.TryGetFirstValue("ETag", out eTag) && !string.IsNullOrEmpty(eTag))
			{
				eTag = eTag.Trim('\"');
			}
			else
			{
				// A missing or empty ETag is stored as null.
				eTag = null;
			}

			GUID guid;
			string type;
			if (TryGetGuidAndTypeFromResponse(httpResponse, out guid, out type))
			{
				// The tag takes the type from the body, not the requested target type.
				restResponse.Entity = new DataObjectTag((ObjectTypeName)type, guid, eTag);
			}

			return Task.CompletedTask;
		}

		private bool TryGetGuidAndTypeFromResponse(HttpResponse httpResponse, out GUID guid, out string type)
		{
			try
			{
				using (var streamReader = new StreamReader(httpResponse.Content, JsonEncoding))
				using (var jsonTextReader = new JsonTextReader(streamReader))
				{
					var jObject = JObject.Load(jsonTextReader);
					var gguid = jObject["gguid"]?.Value<string>();
					type = jObject["type"]?.Value<string>();
					if (!string.IsNullOrEmpty(gguid) && GUID.TryParse(gguid, out guid) && !string.IsNullOrEmpty(type))
					{
						return true;
					}
					guid = null;
					return false;
				}
			}
			catch
			{
				// Any read or parse failure, such as a body that is not JSON, gives false with
				// both outputs null.
				guid = null;
				type = null;
				return false;
			}
		}
	}
}
