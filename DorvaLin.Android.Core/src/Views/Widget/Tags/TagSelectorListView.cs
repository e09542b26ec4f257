/*
 * A list view that adds nothing to BindableListView beyond its three constructors, each passing
 * straight to the base. It is registered under a Java class name so Android can create it by that
 * name.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using DorvaLin.Android.Core.Views.Bindable;

namespace DorvaLin.Android.Core.Views.Widget.Tags;

[Register("dorvaLin.android.core.views.widget.tags.TagSelectorListView")]
public class TagSelectorListView : BindableListView
{
    public TagSelectorListView(Context context) : base(context)
    {
    }

    public TagSelectorListView(Context context, IAttributeSet? attrs) : base(context, attrs)
    {
    }

    public TagSelectorListView(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
    }
}
