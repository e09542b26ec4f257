namespace DorvaLin.Core.DSL.Model.InApp.Configuration
{
    /// <summary>
    /// The server's client configuration; ConfigurationLoader fills the properties carrying a
    /// ConfigurationDefinitionPropertyAttribute.
    /// </summary>
    public class ConfigurationDefinition : IConfigurationDefinition
    {
        [ConfigurationDefinitionProperty("keepServerOrderOfViews")]
        public bool KeepServerOrderOfViews { get; set; }

        public int? ScriptingMassDataLimit { get; set; }

        public string BusinessProfileBaseUrl { get; set; }

        public string OnlineHelpUrl { get; set; }
    }
}
