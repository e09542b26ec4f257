/*
 * A renderer that declares its bindings through the binding factory it is given.
 */
using DorvaLin.Core.Framework.Rendering.Binding;

namespace DorvaLin.Core.Framework.Rendering.Renderer
{
    public interface IBindableRenderer
    {

        void CreateBindings(IRendererBindingFactory bindingFactory);

    }
}
