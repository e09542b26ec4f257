/*
 * Describes a POST to the property path whose JSON body comes from PropertyGroups, and carries an
 * If-None-Match ETag through the IETagRestCall contract.
 */
using System.Collections.Generic;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Property;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("property")]
	[HttpMethodPost("PropertyGroups")]
	[HttpHeader("Content-Type", "application/json")]
	public class GetServerPropertiesRestCall : XrmRestCall<ServerProperties>, IETagRestCall
	{
		public IEnumerable<string> PropertyGroups { get; }

		public string IfNoneMatchEtag { get; set; }

		public GetServerPropertiesRestCall(IEnumerable<string> propertyGroups)
		{
			PropertyGroups = propertyGroups;
		}
	}
}
