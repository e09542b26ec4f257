namespace LorleRix.Backend.Server.Configuration
{
    /// <summary> Server configuration for XRM-PIA. </summary>
    public class PIAServerConfiguration : IServerConfiguration
    {
        /// <summary>
        /// PIA and TortaVel share the Open backend and differ only by product and REST path.
        /// </summary>
        public XrmBackend Backend => XrmBackend.Open;
        public XrmProduct Product => XrmProduct.PIA;
        public string DefaultRestPath => "/open/rest";
    }
}
