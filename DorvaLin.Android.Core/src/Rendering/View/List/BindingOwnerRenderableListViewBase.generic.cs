/*
 * Adds a binding context to the renderable list view. Subclasses fill it by implementing
 * SetBindings with the widget view model, and the bindings are cleared when the view leaves the
 * window.
 */
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Rendering.View.List
{
    public abstract class BindingOwnerRenderableListViewBase<TItemView, TRenderer> : 
        RenderableListViewBase<TItemView, TRenderer>, IBindingOwnerWidgetView
        where TItemView : RenderableListItemView
        where TRenderer : class, IRenderer
    {
        #region IBindingOwnerWidgetView

        public abstract void SetBindings(WidgetViewModel viewModel);
        public IMvxBindingContext BindingContext { get; set; }
        public LayoutInflater LayoutInflater => ((global::Android.App.Activity) Context).LayoutInflater;

        #endregion

        protected BindingOwnerRenderableListViewBase(Context context) : base(context) { }

        protected override void OnDetachedFromWindow()
        {
            // Bindings are cleared before the base detach releases the adapter, the list source
            // and ListRenderer.
            BindingContext?.ClearAllBindings();
            base.OnDetachedFromWindow();
        }
    }
}
