using LorleRix.DomainEntity.Dossier;

using LorleRix.Backend.Server;
using DorvaLin.Core.Base.Setting.Server.Property;

namespace DorvaLin.Core.Base.Setting.Server
{
    [PropertyBasedServerSettings(ObjectTypeName = "APPOINTMENT")]
    public class AppointmentSettingsObject
    {
        /// <summary>
        /// This value only has a ServerProperty on the Gw backend and stays false otherwise.
        /// </summary>
        [ServerProperty("Forms/User", "UseTeamsIntegration", Backend = XrmBackend.Gw)]
        public bool UseTeamsIntegration { get; set; }
    }
}
