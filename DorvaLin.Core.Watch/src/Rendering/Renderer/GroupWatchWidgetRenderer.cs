/*
 * Renders a group definition by running its child renderers one at a time and collecting their
 * page items into one list, while images and navigations go straight into the group's result. If
 * any page items came back, they are placed between a block start that carries the group caption
 * and a block end. Field items among them are turned into block field items on the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Definition.Group;
using DorvaLin.Core.Watch.Content;
using DorvaLin.Core.Watch.Content.PageItem;
using DorvaLin.Core.Watch.Rendering.Context;
using DorvaLin.Core.Watch.Rendering.Renderer.Result;

namespace DorvaLin.Core.Watch.Rendering.Renderer
{
    /// <summary>
    /// Children render one after another, so page items keep the order of the child renderers. Child
    /// navigations and images are passed up along with the page items.
    /// </summary>
    [WatchWidgetRendererFor(typeof(GroupDefinition))]
    public class GroupWatchWidgetRenderer : WatchChildOwnerWidgetRenderer<GroupDefinition>
    {
        public override async Task<IWatchWidgetRenderingResult> RenderAsync(IWatchRenderingContext context)
        {
            var result = new WatchWidgetRenderingResult();
            
            var pageItems = await RenderGroupAsync(context, result);
            // With no page items the block markers are left out entirely, but images and
            // navigations already copied from children are still returned in this result.
            if (!pageItems.Any()) return result;
            
            result.AddPageItem(new BlockStartWatchPageItem(Definition.Caption));
            result.AddPageItems(WrapFieldPageItems(pageItems));
            result.AddPageItem(new BlockEndWatchPageItem());

            return result;
        }

        private async Task<List<IWatchPageItem>> RenderGroupAsync(IWatchRenderingContext context, WatchWidgetRenderingResult groupResult)
        {
            var pageItems = new List<IWatchPageItem>();
            foreach (var renderer in ChildRenderers)
            {
                // Each child is awaited before the next one starts, so children never render
                // concurrently.
                await RenderChildAsync(context, renderer, pageItems, groupResult);
            }

            return pageItems;
        }

        private static async Task RenderChildAsync(IWatchRenderingContext context,
            IWatchWidgetRenderer renderer,
            List<IWatchPageItem> pageItems,
            WatchWidgetRenderingResult groupResult)
        {
            var result = await renderer.RenderAsync(context);
            pageItems.AddRange(result.PageItems);
            // Images and navigations are added to the group result as soon as each child finishes,
            // so they survive even when the group later emits no page items.
            groupResult.AddImages(result.Images);
            groupResult.AddNavigations(result.Navigations);
        }

        private IEnumerable<IWatchPageItem> WrapFieldPageItems(IEnumerable<IWatchPageItem> pageItems)
        {
            if (pageItems == null)
            {
                // A null sequence gives an empty sequence, not an exception.
                yield break;
            }
            
            foreach (var pageItem in pageItems)
            {
                // Only field items are converted, keeping their caption and value; everything
                // else, including a nested group's block markers, passes through unchanged.
                if (pageItem is FieldWatchPageItem fieldPageItem)
                {
                    yield return new BlockFieldWatchPageItem(fieldPageItem.Caption, fieldPageItem.Value);
                }
                else
                {
                    yield return pageItem;
                }
            }
        }
    }
}
