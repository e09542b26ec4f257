/*
 * Sets each field edit view to fill its parent's width and wrap its content height, then inflates
 * the subclass's layout into the view itself.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Views.Bindable;

namespace DorvaLin.Android.Core.Views.Widget.Field.Edit
{
    public abstract class BaseFieldEditView : BindingOwnerLinearLayout
    {
        protected abstract int LayoutResourceId { get; }

        protected BaseFieldEditView(Context context)
            : base(context, null, Resource.Attribute.FieldWidgetLayoutStyleAttribute)
        {
            LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            // LayoutResourceId is read here, inside the base constructor, before any subclass
            // constructor body runs. An override must therefore not depend on fields that the
            // subclass constructor sets.
            Inflate(Context, LayoutResourceId, this);
        }
    }
}
