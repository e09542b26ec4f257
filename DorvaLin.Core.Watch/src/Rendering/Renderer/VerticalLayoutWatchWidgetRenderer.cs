/*
 * Renders a vertical layout by concatenating its children's page items in child order. Unlike a
 * group, it adds no block markers and leaves field items unwrapped.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.Watch.Rendering.Context;
using DorvaLin.Core.Watch.Rendering.Renderer.Result;

namespace DorvaLin.Core.Watch.Rendering.Renderer
{
    [WatchWidgetRendererFor(typeof(VerticalLayoutDefinition))]
    public class VerticalLayoutWatchWidgetRenderer : WatchChildOwnerWidgetRenderer<VerticalLayoutDefinition>
    {
        public override async Task<IWatchWidgetRenderingResult> RenderAsync(IWatchRenderingContext context)
        {
            var result = new WatchWidgetRenderingResult();
            
            foreach (var renderer in ChildRenderers)
            {
                // Children are awaited one at a time, so page items and navigations keep the order
                // of the child renderers.
                var childResult = await renderer.RenderAsync(context);
                result.AddPageItems(childResult.PageItems);
                // As in the group renderers, navigations and images from children are passed up
                // along with page items.
                result.AddNavigations(childResult.Navigations);
                result.AddImages(childResult.Images);
            }
            
            return result;
        }
    }
}
