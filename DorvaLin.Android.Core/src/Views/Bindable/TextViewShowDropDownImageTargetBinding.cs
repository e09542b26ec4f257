/*
 * Shows or hides a drop-down arrow at the end of a TextView from a bound boolean.
 */
using Android.Widget;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;
using System;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class TextViewShowDropDownImageTargetBinding : MvxAndroidTargetBinding
    {
        public TextViewShowDropDownImageTargetBinding(object view) : base(view)
        {
        }

        public override Type TargetType => typeof(bool);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            var textView = (TextView)target;

            // 0 means no drawable, so false clears all four compound drawables, not only the
            // arrow. True sets the arrow and clears the other three.
            var resourceId = (bool)value ? Resource.Drawable.header_dropdown : 0;
            textView.SetCompoundDrawablesWithIntrinsicBounds(0, 0, resourceId, 0);
        }
    }
}
