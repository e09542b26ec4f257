using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.Framework.Rendering.Binding
{
    /// <summary>
    /// A view model and a corresponding renderer that can be used for an item-representation.
    /// </summary>
    public sealed class RenderableItemSource : IRendererBindingFactory, IDisposable
    {
        /// <summary>
        /// The item's view model.
        /// </summary>
        public BaseViewModel ItemViewModel { get; }

        /// <summary>
        /// The item's renderer.
        /// </summary>
        public IRenderer Renderer { get; }

        /// <summary>
        /// Holds every binding set handed out so Dispose can unhook them from the view model's
        /// PropertyChanged.
        /// </summary>
        private readonly IList<IDisposable> _bindingSets = new List<IDisposable>();

        /// <summary>
        /// Create an instance of this class.
        /// </summary>
        public RenderableItemSource(BaseViewModel itemViewModel, IRenderer renderer)
        {
            ItemViewModel = itemViewModel;
            Renderer = renderer;

            (Renderer as IBindableRenderer)?.CreateBindings(this);
        }

        /// <inheritdoc />
        public IRendererBindingSet<TRenderer, TViewModel> CreateBindingSet<TRenderer, TViewModel>()
            where TRenderer : class, IBindableRenderer
            where TViewModel : IBaseViewModel
        {
            var bindableRenderer = Renderer as IBindableRenderer;
            if (bindableRenderer == null)
            {
                // Returns null for renderers that cannot bind, so callers of CreateBindingSet have
                // to check for null.
                return null;
            }

            var bindingSet = new RendererBindingSet<TRenderer, TViewModel>(ItemViewModel, bindableRenderer);
            _bindingSets.Add(bindingSet);

            return bindingSet;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Disposing each set detaches its PropertyChanged handler; clearing afterwards makes a
            // second Dispose a no-op.
            foreach (IDisposable bindingSet in _bindingSets)
            {
                bindingSet.Dispose();
            }
            _bindingSets.Clear();
        }
    }
}
