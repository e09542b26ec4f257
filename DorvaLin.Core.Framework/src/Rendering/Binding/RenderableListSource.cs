/*
 * Pairs an item view model with a list renderer. If that renderer is bindable, it builds binding
 * sets against the view model during construction, and every set created is kept so that Dispose
 * can release them all at once.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.Framework.Rendering.Binding
{
    /// <summary>
    /// The view model and renderer object for a given item.
    /// </summary>
    public class RenderableListSource : IRendererBindingFactory, IDisposable
    {
        private readonly IListRenderer _listRenderer;

        /// <summary>
        /// The item's view model.
        /// </summary>
        public BaseViewModel ItemViewModel { get; }

        private readonly IList<IDisposable> _bindingSets = new List<IDisposable>();

        /// <summary>
        /// Create an instance of this class.
        /// </summary>
        public RenderableListSource(BaseViewModel itemViewModel, IListRenderer listRenderer)
        {
            ItemViewModel = itemViewModel;
            // The renderer must be stored before CreateBindings runs, because CreateBindingSet
            // reads it when the renderer calls back into this object.
            _listRenderer = listRenderer;

            (_listRenderer as IBindableRenderer)?.CreateBindings(this);
        }

        /// <inheritdoc />
        public IRendererBindingSet<TRenderer, TViewModel> CreateBindingSet<TRenderer, TViewModel>()
            where TRenderer : class, IBindableRenderer
            where TViewModel : IBaseViewModel
        {
            var bindableRenderer = _listRenderer as IBindableRenderer;
            if (bindableRenderer == null)
            {
                // A renderer that is not bindable gets null instead of a binding set, so callers
                // must check the result.
                return null;
            }

            var bindingSet = new RendererBindingSet<TRenderer, TViewModel>(ItemViewModel, bindableRenderer);
            _bindingSets.Add(bindingSet);

            return bindingSet;
        }
        /// <inheritdoc />
        public void Dispose()
        {
            foreach (IDisposable bindingSet in _bindingSets)
            {
                bindingSet.Dispose();
            }
            // Clearing keeps a second Dispose from disposing the same sets again.
            _bindingSets.Clear();
        }
    }
}
