/*
 * Header strip of the table widget: a renderable view that layouts can create by its registered
 * name, whose renderer the table view assigns.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using DorvaLin.Android.Core.Rendering.View;

namespace DorvaLin.Android.Core.Views.Widget.Table
{
    [Register("dorvaLin.android.core.views.widget.table.RenderableTableHeaderView")]
    public class RenderableTableHeaderView : RenderableView
    {
        public RenderableTableHeaderView(Context context, IAttributeSet attributeSet) : base(context, attributeSet)
        {
        }
    }
}
