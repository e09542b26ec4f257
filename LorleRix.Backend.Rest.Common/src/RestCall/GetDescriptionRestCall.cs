/*
 * Fetches the description of one object type and writes the requested type name into the returned
 * description once the base response handling has run.
 */
using System.Threading.Tasks;
using VelreRa.Attributes;
using VelreRa.Http;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;

namespace LorleRix.Backend.Rest.Common.RestCall
{
	[RestPath("type/{ObjectType}/description")]
	public class GetDescriptionRestCall : XrmRestCall<DataObjectDescription>
	{
		public string ObjectType { get; }

		public GetDescriptionRestCall(string objectType)
		{
			ObjectType = objectType;
		}

		protected override async Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<DataObjectDescription> restResponse)
		{
			await base.ProcessResponseAsync(httpResponse, restResponse);

			// With no entity in the response there is nothing to stamp, so only the base step
			// takes effect.
			if (restResponse.Entity == null)
				return;

			restResponse.Entity.ObjectTypeName = ObjectType;
		}
	}
}
