namespace DorvaLin.Core.Watch.Rendering.Context
{
    /// <summary>
    /// Contains all watch rendering options.
    /// </summary>
    /// <example>
    /// var context = new WatchRenderingContext(currentFormDefinition);
    /// context.SetOption should be used to set renderingOptions, e.g. context.SetOption(WatchRenderingOptions.ShowFieldCaptions, false);
    /// </example>
    public static class WatchRenderingOptions
    {
        /// <summary>
        /// Specifies whether to show captions for text fields or not.
        /// <see cref="bool"/> value:
        /// true - Field captions will be shown.
        /// false - Field captions will be hidden.
        /// </summary>
        public static string ShowFieldCaptions => nameof(ShowFieldCaptions);
    }
}
