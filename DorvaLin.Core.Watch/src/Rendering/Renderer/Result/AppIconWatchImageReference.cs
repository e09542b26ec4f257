namespace DorvaLin.Core.Watch.Rendering.Renderer.Result
{
    /// <summary>
    /// References an application icon by its id.
    /// </summary>
    public class AppIconWatchImageReference : WatchImageReference
    {
        /// <summary>
        /// The app id.
        /// Needed to find app icon.
        /// </summary>
        public string AppId { get; }

        /// <summary>
        /// Initializes a new <see cref="AppIconWatchImageReference"/> instance.
        /// </summary>
        /// <param name="imageId">The image id.</param>
        /// <param name="appId">The app id.</param>
        public AppIconWatchImageReference(string imageId, string appId) : base(imageId)
        {
            // The app id is kept next to the image id because the image id alone does not locate
            // the icon.
            AppId = appId;
        }
    }
}
