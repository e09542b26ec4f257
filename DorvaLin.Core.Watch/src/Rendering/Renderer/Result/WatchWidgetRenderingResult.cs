using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Watch.Content.PageItem;

namespace DorvaLin.Core.Watch.Rendering.Renderer.Result
{
    /// <summary>
    /// Represents the the result of a single widget rendering process.
    /// </summary>
    public class WatchWidgetRenderingResult : IWatchWidgetRenderingResult
    {
        /// <summary>
        /// Represents an empty result instance.
        /// </summary>
        public static IWatchWidgetRenderingResult Empty = new WatchWidgetRenderingResult();

        /// <summary>
        /// The lists are created on first add; the getters return empty sequences until then.
        /// </summary>
        private List<IWatchPageItem> _pageItems;
        private List<WatchImageReference> _images;
        private List<WatchNavigation> _navigations;

        /// <summary>
        /// The resulting page items.
        /// </summary>
        public IEnumerable<IWatchPageItem> PageItems => _pageItems ?? Enumerable.Empty<IWatchPageItem>();

        /// <summary>
        /// Contains all images which are used.
        /// Needed to save them in the panel cache.
        /// </summary>
        public IEnumerable<WatchImageReference> Images => _images ?? Enumerable.Empty<WatchImageReference>();

        /// <summary>
        /// Contains all navigations.
        /// </summary>
        public IEnumerable<WatchNavigation> Navigations => _navigations ?? Enumerable.Empty<WatchNavigation>();

        /// <summary>
        /// Add a single page item to our result.
        /// </summary>
        /// <param name="watchPageItem">The watch page item to add.</param>
        public void AddPageItem(IWatchPageItem watchPageItem)
        {
            if (_pageItems == null)
            {
                _pageItems = new List<IWatchPageItem>();
            }

            _pageItems.Add(watchPageItem);
        }

        /// <summary>
        /// Add multiple page items to our page.
        /// </summary>
        public void AddPageItems(IEnumerable<IWatchPageItem> pageItems)
        {
            if (_pageItems == null)
            {
                _pageItems = new List<IWatchPageItem>();
            }

            // AddRange throws on a null sequence, but the list has already been created by then.
            _pageItems.AddRange(pageItems);
        }

        /// <summary>
        /// Adds an image to this result. Will be used to save it in the panel cache.
        /// </summary>
        /// <param name="image">The image to add.</param>
        public void AddImage(WatchImageReference image)
        {
            if (_images == null)
            {
                _images = new List<WatchImageReference>();
            }

            _images.Add(image);
        }

        /// <summary>
        /// Adds images to this result. Will be used to save them in the panel cache.
        /// </summary>
        /// <param name="images">The images to add.</param>
        public void AddImages(IEnumerable<WatchImageReference> images)
        {
            if (_images == null)
            {
                _images = new List<WatchImageReference>();
            }

            _images.AddRange(images);
        }

        /// <summary>
        /// Adds a navigation to the result. Will be used for the pebble app to navigate.
        /// </summary>
        /// <param name="navigation">The navigation to add.</param>
        public void AddNavigation(WatchNavigation navigation)
        {
            if (_navigations == null)
            {
                _navigations = new List<WatchNavigation>();
            }

            _navigations.Add(navigation);
        }

        /// <summary>
        /// Adds navigations to the result. Will be used for the pebble app to navigate.
        /// </summary>
        /// <param name="navigations">The navigations to add.</param>
        public void AddNavigations(IEnumerable<WatchNavigation> navigations)
        {
            if (_navigations == null)
            {
                _navigations = new List<WatchNavigation>();
            }

            _navigations.AddRange(navigations);
        }
    }
}
