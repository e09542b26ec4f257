/*
 * Describes a GET of the smart search settings at settings/smartsearch, carrying an If-None-Match
 * ETag through IETagRestCall.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Settings;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("settings/smartsearch")]
	public class GetSmartSearchSettingsRestCall : XrmRestCall<SmartSearchSettingsObject>, IETagRestCall
	{
		public string IfNoneMatchEtag { get; set; }
	}
}
