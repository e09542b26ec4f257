using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.Framework.Rendering.ViewModel
{
    /// <summary>
    /// A view model to wrap a renderable view.
    /// </summary>
    /// <remarks />
    public sealed class SimpleRenderableViewModel : WidgetViewModel
    {
        /// <summary>
        /// The renderer factory.
        /// </summary>
        public RendererFactory RendererFactory { get; }

        /// <summary>
        /// The data context handed to renderers made by the factory.
        /// </summary>
        public BaseViewModel RendererDataContext { get; }

        public SimpleRenderableViewModel(RendererFactory rendererFactory, BaseViewModel rendererDataContext)
        {
            RendererFactory = rendererFactory;
            RendererDataContext = rendererDataContext;
        }
    }
}
