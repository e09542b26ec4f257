/*
 * Declares a form renderer that takes a state definition through Initialize and renders a given
 * page id against a rendering context.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.State;
using DorvaLin.Core.Watch.Rendering.Context;
using DorvaLin.Core.Watch.Rendering.Renderer.Result;

namespace DorvaLin.Core.Watch.Rendering.Renderer
{
    public partial interface IWatchFormRenderer
    {
        void Initialize(StateDefinition stateDefinition);

        Task<WatchFormRenderingResult> RenderAsync(string pageId, IWatchRenderingContext context);
    }
}
