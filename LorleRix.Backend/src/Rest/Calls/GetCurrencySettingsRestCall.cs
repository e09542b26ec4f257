/*
 * Requests the currency settings and can carry an ETag in IfNoneMatchEtag for a conditional
 * request.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Settings;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("settings/currencies")]
    public class GetCurrencySettingsRestCall : XrmRestCall<CurrencySettingsObject>, IETagRestCall
    {
        public string IfNoneMatchEtag { get; set; }
    }
}
