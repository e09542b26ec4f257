/*
 * Fetches dossier settings with an IfNoneMatchEtag property required by IETagRestCall. The V7
 * subclass differs only by its server interface version attribute.
 */
using VelreRa.Attributes;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.Backend.Rest.Common.Attributes;
using LorleRix.DomainEntity.Settings;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("/settings/dossier")]
    public class GetDossierSettingsRestCall : XrmRestCall<DossierSettingsObject>, IETagRestCall
    {
        public string IfNoneMatchEtag { get; set; }
    }
    [RestServerInterfaceVersion("v7.0")]
    public class GetDossierSettingsRestCallV7 : GetDossierSettingsRestCall
    {
    }
}
