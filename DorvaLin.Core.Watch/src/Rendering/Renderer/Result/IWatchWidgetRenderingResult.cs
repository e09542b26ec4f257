/*
 * Declares what a widget render yields: page items, image references and navigations, each as a
 * sequence.
 */
using System.Collections.Generic;
using DorvaLin.Core.Watch.Content.PageItem;

namespace DorvaLin.Core.Watch.Rendering.Renderer.Result
{
    public interface IWatchWidgetRenderingResult
    {
        IEnumerable<IWatchPageItem> PageItems { get; }

        IEnumerable<WatchImageReference> Images { get; }

        IEnumerable<WatchNavigation> Navigations { get; }
    }
}
