using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace DorvaLin.Android.Core.Views.Widget.FieldGroup
{
    /// <summary>
    /// The container of a field group's field views (FieldGroupView, TagsView; widget_field_group inflates it by its
    /// registered name): the fields one below the other.
    /// </summary>
    [Register("dorvalin.android.core.views.widget.fieldgroup.FieldGroupFieldsView")]
    public class FieldGroupFieldsView : LinearLayout
    {
        public FieldGroupFieldsView(Context context)
            : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public FieldGroupFieldsView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
        }
    }
}
