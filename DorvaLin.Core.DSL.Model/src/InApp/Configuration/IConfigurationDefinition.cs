namespace DorvaLin.Core.DSL.Model.InApp.Configuration
{
    /// <summary>
    /// Per-app settings. Both URLs are plain strings, so this type does not constrain their format.
    /// </summary>
    public interface IConfigurationDefinition
    {
        bool KeepServerOrderOfViews { get; }

        /// <summary>
        /// Returns the mass data limit for scripting that has been set for this
        /// app. Returns <c>null</c> if the max mass data limit is not set.
        /// </summary>
        /// <remarks>Payload containing mass data from the back end is guaranteed not to 
        /// exceed 1.5 Mb.</remarks>
        /// <returns>The mass data limit for scripting.</returns>
        int? ScriptingMassDataLimit { get; }

        string BusinessProfileBaseUrl { get; }

        string OnlineHelpUrl { get; }
    }
}
