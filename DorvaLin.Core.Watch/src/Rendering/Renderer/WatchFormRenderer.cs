/*
 * Renders one form page from a single content renderer that is set beforehand. The page items it
 * produces become a WatchPage tagged with the page id, the context hash and the context's focus
 * conditions, and the images and navigations are handed back next to that page.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.State;
using DorvaLin.Core.Watch.Content;
using DorvaLin.Core.Watch.Rendering.Context;
using DorvaLin.Core.Watch.Rendering.Renderer.Result;

namespace DorvaLin.Core.Watch.Rendering.Renderer
{
    public partial interface IWatchFormRenderer
    {
        void SetContentRenderer(IWatchWidgetRenderer renderer);
    }
    
    public class WatchFormRenderer : IWatchFormRenderer
    {
        private IWatchWidgetRenderer _contentRenderer;
        
        /// <summary>
        /// The state definition is accepted but not used here.
        /// </summary>
        public void Initialize(StateDefinition stateDefinition)
        {
        }
        
        public void SetContentRenderer(IWatchWidgetRenderer renderer)
        {
            _contentRenderer = renderer;
        }

        public async Task<WatchFormRenderingResult> RenderAsync(string pageId, IWatchRenderingContext context)
        {
            var renderResult = await RenderContent(context);
            // Hash and focus conditions come from the context, not from the content renderer.
            return new WatchFormRenderingResult(new WatchPage(pageId, context.Hash, renderResult.PageItems, context.PageFocusConditions),
                renderResult.Images,
                renderResult.Navigations);
        }

        private async Task<IWatchWidgetRenderingResult> RenderContent(IWatchRenderingContext context)
        {
            // With no content renderer set, the form still returns a page, with no items, images
            // or navigations.
            if (_contentRenderer == null) return WatchWidgetRenderingResult.Empty;
            return await _contentRenderer.RenderAsync(context);
        }
    }
}
