/*
 * Describes a DELETE that removes one address from a distribution list, with both GUIDs placed in
 * the path.
 */
using System;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("type/gwdistribution/{DistributionListGguid}/address/{AddressGguid}")]
	[HttpMethodDelete]
	public class DeleteAddressFromDistributionListRestCall : XrmRestCall
	{
		private string DistributionListGguid { get; }

		private string AddressGguid { get; }

		public DeleteAddressFromDistributionListRestCall(string distributionListGguid, string addressGguid)
		{
			// Only null is rejected; empty or blank ids pass.
			if (distributionListGguid == null || addressGguid == null)
			{
				throw new ArgumentException();
			}
			DistributionListGguid = distributionListGguid;
			AddressGguid = addressGguid;
		}
	}
}
