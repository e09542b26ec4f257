/*
 * Abstract base for a GET of company information keyed by an EbidNumber, which the constructor
 * stores and the path template references by name.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("/type/address/uvz/{EbidNumber}")]
	public abstract class GetUvzCompanyInfoRestCallBase : XrmRestCall<UvzCompanyInfo>
	{
		public string EbidNumber { get; }

		public GetUvzCompanyInfoRestCallBase(string ebidNumber)
		{
			EbidNumber = ebidNumber;
		}
	}
}
