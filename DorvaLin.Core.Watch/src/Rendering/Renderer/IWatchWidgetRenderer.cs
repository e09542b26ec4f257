/*
 * Declares a widget renderer that is initialized with a widget definition and renders
 * asynchronously against a rendering context.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.Watch.Rendering.Context;
using DorvaLin.Core.Watch.Rendering.Renderer.Result;

namespace DorvaLin.Core.Watch.Rendering.Renderer
{
    public interface IWatchWidgetRenderer
    {
        void Initialize(IBaseWidgetDefinition definition);

        Task<IWatchWidgetRenderingResult> RenderAsync(IWatchRenderingContext context);
    }
}
