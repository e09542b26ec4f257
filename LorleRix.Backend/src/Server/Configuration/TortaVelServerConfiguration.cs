/*
 * Describes a TortaVel server, which runs on the Open backend it shares with PIA and uses its own
 * default REST path.
 */
namespace LorleRix.Backend.Server.Configuration
{
    /// <summary> Server configuration for XRM-TortaVel. </summary>
    public class TortaVelServerConfiguration : IServerConfiguration
    {
        public XrmBackend Backend => XrmBackend.Open;
        public XrmProduct Product => XrmProduct.TortaVel;
        public string DefaultRestPath => "/TortaVel/rest";
    }
}
