/*
 * Describes a v3.0 POST that uploads an RFC 822 message stream to the e-mail store and returns the
 * GUID of the created entry, read from the response location.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("type/emailstore/file")]
	[HttpMethodPost(nameof(EmlContent))]
	[HttpHeader("Content-Type", "message/rfc822")]
	[QueryParameter("foreign-edit-permission-restriction", "{" + nameof(ForeignEditPermission) + "}")]
	[RestServerInterfaceVersion("v3.0")]
	public class CreateEmailCall : XrmRestCall<GUID>
	{
		public Stream EmlContent { get; private set; }

		public int ForeignEditPermission { get; private set; }

		public TimeSpan? Timeout { get; private set; }

		public CreateEmailCall(Stream emlContent, ForeignEditPermission foreignEditPermission, TimeSpan? timeout = null)
		{
			EmlContent = emlContent;
			// Sent as the enum's integer value in the query parameter.
			ForeignEditPermission = (int)foreignEditPermission;
			Timeout = timeout;
		}

		protected override void OnHttpRequestCreated(HttpRequest httpRequest)
		{
			base.OnHttpRequestCreated(httpRequest);
			// Without a timeout the request keeps whatever the base setup chose.
			if (Timeout.HasValue)
			{
				httpRequest.Timeout = Timeout.Value;
			}
		}

		protected override Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<GUID> restResponse)
		{
			// Passes "emailstore" as the object type expected in the location.
			restResponse.Entity = ReadDataObjectGuidFromResponseLocation(httpResponse, "emailstore");
			return Task.CompletedTask;
		}
	}
}
