/*
 * Fixes the item view type to RenderableListItemView and supplies the factory that makes one row
 * view per new holder.
 */
using Android.Content;
using Android.Util;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Android.Core.Rendering.View.List
{
    public abstract class RenderableListViewBase<TRenderer> : 
        RenderableListViewBase<RenderableListItemView, TRenderer> 
        where TRenderer : class, IRenderer
    {
        protected RenderableListViewBase(Context context) : 
            base(context)
        {}

        protected RenderableListViewBase(Context context, IAttributeSet attributeSet) : 
            base(context, attributeSet)
        {}

        protected override RenderableListItemView CreateListItemView()
        {
            // The row view uses the list view's Context, which is the themed wrapper passed to the
            // base constructor.
            return new RenderableListItemView(Context);
        }
    }
}
