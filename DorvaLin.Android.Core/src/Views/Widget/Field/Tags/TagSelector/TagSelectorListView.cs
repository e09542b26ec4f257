/*
 * Gives the tag selector list its own registered Android type, which the tag selector layout finds
 * under tagList; all behaviour comes from BindableListView, and each constructor only passes its
 * arguments on.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Views.Bindable;

namespace DorvaLin.Android.Core.Views.Widget.Field.Tags.TagSelector
{
    /// <summary>
    /// Fixes the Java class name under which Android knows this view.
    /// </summary>
    [Register("dorvaLin.android.core.views.widget.field.tags.tagselector.TagSelectorListView")]
    public class TagSelectorListView : BindableListView
    {
        public TagSelectorListView(Context context) : base(context)
        {
        }

        public TagSelectorListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TagSelectorListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }
    }
}
