/*
 * Reuses the dossier settings call unchanged, tagged for server interface version v7.0.
 */
using LorleRix.Backend.Rest.Attributes;

namespace LorleRix.Backend.Rest.Calls
{
    [RestServerInterfaceVersion("v7.0")]
    public class GetDossierSettingsRestCallV7 : GetDossierSettingsRestCall
    {
    }
}
