/*
 * Keeps a RenderableView fed with a view model taken from an MvvmCross binding context. Attaching
 * subscribes to the context's DataContextChanged event, and each change, like a direct DataContext
 * set, disposes the current RenderableItemSource and builds a new one from the view model and the
 * base Renderer. Unloading unsubscribes and disposes the source.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Rendering.Binding;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Rendering.View
{
    [Register("dorvaLin.android.core.rendering.view.BindableRenderableView")]
    public class BindableRenderableView : RenderableView
    {
        private RenderableItemSource _itemSource;
        private IMvxBindingContext _attachedBindingContext;

        /// <summary>
        /// Hides the base DataContext; reads null whenever no item source exists, e.g. after
        /// setting a non-BaseViewModel value.
        /// </summary>
        public new BaseViewModel DataContext
        {
            get => _itemSource?.ItemViewModel;
            set => SetDataContext(value);
        }

        public BindableRenderableView(Context context)
            : base(context)
        {
        }

        public BindableRenderableView(Context context, IAttributeSet attributeSet)
            : base(context, attributeSet)
        {
        }

        public void AttachToBindingContext(IMvxBindingContext bindingContext)
        {
            // Unsubscribing from the previous context first keeps a re-attach from leaving two
            // handlers.
            if (_attachedBindingContext != null)
            {
                _attachedBindingContext.DataContextChanged -= OnBindingContextDataContextChanged;
            }

            // Applies the context's current value before subscribing; a null context just clears
            // the source.
            SetDataContext(bindingContext?.DataContext);
            _attachedBindingContext = bindingContext;

            if (_attachedBindingContext != null)
            {
                _attachedBindingContext.DataContextChanged += OnBindingContextDataContextChanged;
            }
        }

        private void OnBindingContextDataContextChanged(object sender, EventArgs eventArgs)
        {
            SetDataContext(_attachedBindingContext?.DataContext);
        }

        private void SetDataContext(object dataContext)
        {
            // Disposes the old source on every call, even when the same view model is set again.
            DetachItemSource();

            // With a null Renderer no source is built, and nothing retries until the data context
            // is set again.
            if (dataContext is BaseViewModel viewModel && Renderer != null)
            {
                _itemSource = new RenderableItemSource(viewModel, Renderer);
            }
        }

        private void DetachItemSource()
        {
            _itemSource?.Dispose();
            _itemSource = null;
        }

        protected override void OnUnload()
        {
            // Stops the context from calling into this view after unload.
            if (_attachedBindingContext != null)
            {
                _attachedBindingContext.DataContextChanged -= OnBindingContextDataContextChanged;
                _attachedBindingContext = null;
            }

            DetachItemSource();
            base.OnUnload();
        }
    }
}
