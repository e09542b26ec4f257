/*
 * Hosts a renderer-driven view whose data arrives through a single MvvmCross binding context.
 * Assigning DataContext replaces the binding context and rebuilds a RenderableItemSource that
 * pairs the view model with the current renderer. Measuring and drawing stay empty until a data
 * context exists. Unloading tears down the item source, then the base renderer state, then the
 * bindings.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.ViewModel;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Rendering.View
{
    public class BindingOwnerRenderableView : RenderableView, IBindingOwnerView
    {
        #region Variables

        /// <summary>
        /// Links the bound view model to Renderer; it is rebuilt on each DataContext assignment and
        /// disposed on unload.
        /// </summary>
        private RenderableItemSource _itemSource;

        #endregion

        public BindingOwnerRenderableView(Context context)
            : base(context)
        {
        }

        #region IMvxBindingContextOwner

        public IMvxBindingContext BindingContext { get; set; }

        #endregion

        // NOTE: Only works for views that use one static binding context
        public object DataContext
        {
            get { return ((IMvxDataConsumer)BindingContext)?.DataContext; }
            set
            {
                // Each assignment makes a fresh binding context, so bindings made on the previous
                // context are not carried over to the new one.
                BindingContext = new MvxBindingContext(value);
                // Renderer must already be set here for an item source to be built, because
                // nothing in this class rebuilds the source when Renderer changes later.
                UpdateItemSource();
            }
        }

        public LayoutInflater LayoutInflater => ((global::Android.App.Activity)Context).LayoutInflater;

        #region Item Source

        private void UpdateItemSource()
        {
            DetachItemSource();

            // A data context that is not a BaseViewModel, or a missing renderer, leaves the view
            // without an item source.
            if (DataContext is BaseViewModel viewModel && Renderer != null)
            {
                _itemSource = new RenderableItemSource(viewModel, Renderer);
            }
        }

        private void DetachItemSource()
        {
            _itemSource?.Dispose();
            _itemSource = null;
        }


        #endregion

        #region View Lifecycle

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The view hasn't been bound yet.
            if (((IMvxDataConsumer) BindingContext)?.DataContext == null)
            {
                // Reporting 0×0 keeps an unbound view from taking layout space, and the renderer
                // is never asked to measure.
                SetMeasuredDimension(0, 0);
                return;
            }

            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        protected override void OnDraw(Canvas canvas)
        {
            if(((IMvxDataConsumer)BindingContext)?.DataContext != null)
                base.OnDraw(canvas);
        }

        protected override void OnUnload()
        {
            // The item source is disposed while Renderer is still set, since base.OnUnload sets
            // Renderer to null; bindings are cleared last.
            DetachItemSource();
            base.OnUnload();
            BindingContext?.ClearAllBindings();
        }

        #endregion

    }
}
