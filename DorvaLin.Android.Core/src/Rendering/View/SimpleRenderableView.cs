/*
 * A read-state form widget that shows a renderer produced by a factory on its view model.
 * SetBindings pushes the view model's RendererFactory and RendererDataContext one way into this
 * view. Either value can arrive first, and each setter rebuilds the item source that pairs the
 * data context with the current renderer. Measuring and drawing wait until the data context is
 * present, and unloading disposes the item source and clears bindings before the base class drops
 * the renderer.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Framework.Rendering.ViewModel;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Rendering.View
{
    [WidgetViewFor(typeof(SimpleRenderableViewModel), FormState.Read, FormStyle.Default)]
    public sealed class SimpleRenderableView : RenderableView, IBindingOwnerWidgetView, IMvxLayoutInflater
    {
        #region Variables

        private RenderableItemSource _itemSource;
        private RendererFactory _rendererFactory;
        private BaseViewModel _rendererDataContext;

        #endregion

        public SimpleRenderableView(Context context) : base(context)
        {
        }

        #region IBindingOwnerWidgetView

        public IMvxBindingContext BindingContext { get; set; }
        public LayoutInflater LayoutInflater => ((global::Android.App.Activity)Context).LayoutInflater;

        public void SetBindings(WidgetViewModel viewModel)
        {
            // Each call makes a new binding context around the given view model.
            BindingContext = new MvxBindingContext(viewModel);
            var set = this.CreateBindingSet<SimpleRenderableView, SimpleRenderableViewModel>();
            // One-way, so changes on the view model reach this view and never the reverse.
            set.Bind(this).For(view => view.RendererFactory).To(vm => vm.RendererFactory).OneWay();
            set.Bind(this).For(view => view.RendererDataContext).To(vm => vm.RendererDataContext).OneWay();
            // Apply creates the bindings, which push the current values into the setters below.
            set.Apply();
        }

        #endregion

        public RendererFactory RendererFactory
        {
            get { return _rendererFactory; }
            set
            {
                _rendererFactory = value;
                // A new renderer is made on every factory assignment, and the item source is
                // rebuilt so it uses the new renderer.
                Renderer = _rendererFactory?.Invoke();
                UpdateItemSource();
            }
        }

        public BaseViewModel RendererDataContext
        {
            get { return _rendererDataContext; }
            set
            {
                _rendererDataContext = value;
                // This builds the item source only if a renderer already exists; otherwise the
                // factory setter builds it when the renderer arrives.
                UpdateItemSource();
            }
        }

        #region Item Source

        private void UpdateItemSource()
        {
            DetachItemSource();

            // A factory that returns null leaves Renderer null, so no item source exists.
            if (RendererDataContext != null && Renderer != null)
            {
                _itemSource = new RenderableItemSource(RendererDataContext, Renderer);
            }
        }

        private void DetachItemSource()
        {
            _itemSource?.Dispose();
            _itemSource = null;
        }


        #endregion

        #region View Lifecycle

        /// <summary>
        /// Gated on the renderer data context rather than the binding context, so a bound view
        /// whose model has no renderer data still measures 0×0.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The view hasn't been bound yet.
            if (RendererDataContext == null)
            {
                SetMeasuredDimension(0, 0);
                return;
            }

            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        protected override void OnDraw(Canvas canvas)
        {
            // Drawing follows the same gate as measuring.
            if (RendererDataContext != null)
            {
                base.OnDraw(canvas);
            }
        }

        protected override void OnUnload()
        {
            // The item source is disposed while Renderer is still set, and bindings are cleared
            // before base.OnUnload sets Renderer to null, so no bound value reaches the setters
            // after that.
            DetachItemSource();
            BindingContext?.ClearAllBindings();
            base.OnUnload();
        }

        #endregion
    }
}
