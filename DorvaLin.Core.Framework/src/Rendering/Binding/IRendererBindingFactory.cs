/*
 * Creates typed binding sets between a renderer and a view model. The renderer type must be a
 * reference type that can be bound.
 */
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.Framework.Rendering.Binding
{
    public interface IRendererBindingFactory
    {

        IRendererBindingSet<TRenderer, TViewModel> CreateBindingSet<TRenderer, TViewModel>()
            where TRenderer : class, IBindableRenderer
            where TViewModel : IBaseViewModel;

    }
}
