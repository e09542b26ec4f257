using System.Collections.Generic;
using DorvaLin.Core.Watch.Content;

namespace DorvaLin.Core.Watch.Rendering.Renderer.Result
{
    /// <summary>
    /// Represents the final result of the rendering process.
    /// Will be used by pebble.
    /// </summary>
    public class WatchFormRenderingResult
    {
        /// <summary>
        /// The watch page with all its page items.
        /// </summary>
        public WatchPage Page { get; }

        /// <summary>
        /// Contains all images which are used in the page.
        /// Needed to save them in the panel cache.
        /// </summary>
        public IEnumerable<WatchImageReference> Images { get; }

        /// <summary>
        /// Contains all navigations.
        /// </summary>
        public IEnumerable<WatchNavigation> Navigations { get; }

        /// <summary>
        /// Initializes a new <see cref="WatchFormRenderingResult"/> instance.
        /// </summary>
        /// <param name="page">The watch page with all its page items.</param>
        /// <param name="images">Referenced images.</param>
        /// <param name="navigations">Contains all navigations.</param>
        public WatchFormRenderingResult(WatchPage page, IEnumerable<WatchImageReference> images, IEnumerable<WatchNavigation> navigations)
        {
            // The collections are stored as given, and duplicates are not removed here.
            Page = page;
            Images = images;
            Navigations = navigations;
        }
    }
}
