/*
 * Declares creation of a form renderer from a form definition and its state.
 */
using DorvaLin.Core.DSL.Model.Form;

namespace DorvaLin.Core.Watch.Rendering.Renderer
{
    public interface IWatchRendererFactory
    {
        IWatchFormRenderer CreateFormRenderer(FormDefinition definition, FormState state);
    }
}
