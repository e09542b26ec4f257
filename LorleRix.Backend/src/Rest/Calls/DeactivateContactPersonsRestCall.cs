/*
 * Describes a POST that deactivates the contact persons of one company address, with the outcome
 * returned as a FailedGuidList.
 */
using System.Net.Http;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[HttpMethodPost]
	[RestPath("type/ADDRESS/{CompanyGuid}/contactperson/deactivate")]
	public class DeactivateContactPersonsRestCall : XrmRestCall<FailedGuidList>
	{
		public string CompanyGuid { get; }

		public DeactivateContactPersonsRestCall(GUID companyGuid)
		{
			// Kept in string form for the {CompanyGuid} path placeholder.
			CompanyGuid = (string)companyGuid;
		}
	}
}
