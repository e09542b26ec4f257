using Android.Content;
using Android.Views;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Android.Core.Rendering.View.List
{
    /// <summary>
    /// Renderable list shown inline in a form: as InlineRecyclerView, its items always show in full inside the
    /// form's own scrolling rather than being scrolled within the list.
    /// </summary>
    public abstract class RenderableInlineListViewBase<TRenderer> :
        RenderableListViewBase<TRenderer>
        where TRenderer : class, IRenderer
    {
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        protected RenderableInlineListViewBase(Context context) :
            base(context)
        {
            NestedScrollingEnabled = false;
            VerticalScrollBarEnabled = false;
        }
    }
}
