/*
 * Fixes the item view type to RenderableListItemView for binding-owner list views, so subclasses
 * choose only the renderer type and inherit the binding context handling of the two-parameter
 * base.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.Attributes;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Android.Core.Rendering.View.List
{
    public abstract class BindingOwnerRenderableListViewBase<TRenderer> : 
        BindingOwnerRenderableListViewBase<RenderableListItemView, TRenderer> 
        where TRenderer : class, IRenderer
    {
        protected BindingOwnerRenderableListViewBase(Context context) : 
            base(context)
        {}
    }
}
