namespace LorleRix.Backend.Server.Configuration
{
    /// <summary> Server configuration for XRM-Gw. </summary>
    public class GwServerConfiguration : IServerConfiguration
    {
        /// <summary>
        /// Gw has its own backend value, unlike PIA and TortaVel, which share Open.
        /// </summary>
        public XrmBackend Backend => XrmBackend.Gw;
        public XrmProduct Product => XrmProduct.Gw;
        public string DefaultRestPath => "/genesisrest.svc";
    }
}
