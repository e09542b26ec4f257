/*
 * Adds nothing to its base class; the registered Java name lets Android layout XML refer to this
 * list item view.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace DorvaLin.Android.Core.Views.Widget.Parents
{
    [Register("dorvaLin.android.core.views.widget.parents.ParentsListItemReadView")]
    public class ParentsListItemReadView : ParentsListItemViewBase
    {
        /// <summary>
        /// Android calls this two-argument constructor when it inflates the view from layout XML.
        /// </summary>
        public ParentsListItemReadView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
