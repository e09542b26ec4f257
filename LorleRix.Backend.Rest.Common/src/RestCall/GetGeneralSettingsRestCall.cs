/*
 * Fetches general settings, holding only the IfNoneMatchEtag required by IETagRestCall.
 */
using VelreRa.Attributes;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity.Settings;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("/settings/general")]
	public class GetGeneralSettingsRestCall : XrmRestCall<GeneralSettingsObject>, IETagRestCall
	{
	    public string IfNoneMatchEtag { get; set; }
	}
}
