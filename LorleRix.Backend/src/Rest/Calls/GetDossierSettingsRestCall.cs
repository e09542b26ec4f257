/*
 * Fetches the dossier settings as a DossierSettingsObject and can carry an ETag value through the
 * IETagRestCall contract.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Settings;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("settings/dossier")]
    public class GetDossierSettingsRestCall : XrmRestCall<DossierSettingsObject>, IETagRestCall
    {
        public string IfNoneMatchEtag { get; set; }
    }
}
