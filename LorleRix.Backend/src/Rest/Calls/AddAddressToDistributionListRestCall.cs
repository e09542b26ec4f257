/*
 * Describes a POST that adds one or more addresses to a distribution list, sending the address
 * GUIDs as a JSON body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("type/gwdistribution/{DistributionListGuid}/address")]
	[HttpMethodPost("AddressGuids")]
	[HttpHeader("Content-Type", "application/json; charset=UTF-8")]
	public class AddAddressToDistributionListRestCall : XrmRestCall
	{
		public string DistributionListGuid { get; }
		
		public IEnumerable<string> AddressGuids { get; }

		public AddAddressToDistributionListRestCall(string distributionListGuid, IEnumerable<string> addressGuids)
		{
			// Rejects a blank list id, a null sequence or an empty one; the sequence is then kept
			// as given, not copied.
			if (string.IsNullOrWhiteSpace(distributionListGuid) || addressGuids == null || !addressGuids.Any())
			{
				throw new ArgumentException();
			}
			DistributionListGuid = distributionListGuid;
			AddressGuids = addressGuids;
		}
	}
}
