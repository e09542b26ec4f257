/*
 * Renders a field group by running each child renderer in order, collecting their page items and
 * wrapping them between a block start item carrying the group caption and a block end item. Before
 * the children run, the group stores its ShowFieldCaptions setting on the context as a rendering
 * option, which field renderers read in place of their own caption setting. Field items from
 * children become block field items while other items pass through unchanged, and the children's
 * images and navigations are merged into the group result.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.FieldGroup;
using DorvaLin.Core.Watch.Content.PageItem;
using DorvaLin.Core.Watch.Rendering.Context;
using DorvaLin.Core.Watch.Rendering.Renderer.Result;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DorvaLin.Core.Watch.Rendering.Renderer
{
    [WatchWidgetRendererFor(typeof (FieldGroupDefinition))]
    public class FieldGroupWatchWidgetRenderer : WatchChildOwnerWidgetRenderer<FieldGroupDefinition>
    {
        public override async Task<IWatchWidgetRenderingResult> RenderAsync(IWatchRenderingContext context)
        {
            var result = new WatchWidgetRenderingResult();

            // Must be set before the children render so that each child field sees the group's
            // caption choice.
            context.SetOption(WatchRenderingOptions.ShowFieldCaptions, Definition.ShowFieldCaptions);

            List<IWatchPageItem> pageItems = await RenderFieldGroupAsync(context, result);
            // With no child items the result has no block markers, but it still carries any images
            // and navigations the children reported.
            if (!pageItems.Any())
            {
                return result;
            }

            result.AddPageItem(new BlockStartWatchPageItem(Definition.Caption));
            result.AddPageItems(WrapFieldPageItems(pageItems));
            result.AddPageItem(new BlockEndWatchPageItem());
            return result;
        }

        private async Task<List<IWatchPageItem>> RenderFieldGroupAsync(IWatchRenderingContext context, WatchWidgetRenderingResult groupResult)
        {
            var pageItems = new List<IWatchPageItem>();
            // Children are awaited one at a time, so their items keep the order of ChildRenderers.
            foreach (var renderer in ChildRenderers)
            {
                await RenderChildAsync(context, renderer, pageItems, groupResult);
            }

            return pageItems;
        }

        private static async Task RenderChildAsync(IWatchRenderingContext context, IWatchWidgetRenderer renderer, List<IWatchPageItem> pageItems, WatchWidgetRenderingResult groupResult)
        {
            IWatchWidgetRenderingResult result = await renderer.RenderAsync(context);
            pageItems.AddRange(result.PageItems);
            // A child's images and navigations go up with its items, so its rows keep their images
            // and target pages.
            groupResult.AddImages(result.Images);
            groupResult.AddNavigations(result.Navigations);
        }

        private IEnumerable<IWatchPageItem> WrapFieldPageItems(IEnumerable<IWatchPageItem> pageItems)
        {
            if (pageItems == null)
            {
                yield break;
            }

            foreach (IWatchPageItem pageItem in pageItems)
            {
                // Only the caption and value are carried over into the block field item.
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
