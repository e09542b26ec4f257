/*
 * Describes a GET of the salutations for one country. The private CountryCode set by the
 * constructor is referenced by name in the path template.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("type/address/salutation/{CountryCode}")]
	public class GetSingleSalutationByCountryRestCall : XrmRestCall<SalutationsCollection>
	{
		private string CountryCode { get; }

		public GetSingleSalutationByCountryRestCall(string countryCode)
		{
			CountryCode = countryCode;
		}
	}
}
