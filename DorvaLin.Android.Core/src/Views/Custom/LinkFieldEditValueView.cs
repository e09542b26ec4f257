/*
 * A LinearLayout that takes its style from a theme attribute, inflates the link-field edit-value
 * layout into itself, and sets layout parameters for full parent width and content height.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Core.Framework.Common.Binding;
using LinearLayout = Android.Widget.LinearLayout;

namespace DorvaLin.Android.Core.Views.Custom
{
    public class LinkFieldEditValueView : LinearLayout
    {
        public LinkFieldEditValueView(Context context) : base(context, null, Resource.Attribute.LinkFieldValueLayoutStyleAttribute)
        {
            Inflate(context, Resource.Layout.Widget_Field_LinkField_EditValueView, this);

            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
        }
    }
}
