/*
 * One-way binding that passes a bound string to the target view's SetAccessibilityId extension; a
 * value that is not a string is passed as null.
 */
using System;
using Android.Views;
using Cirrious.MvvmCross.Binding.Droid.Target;
using DorvaLin.Android.Core.Util;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class ContentDescriptionConditionalBinding : MvxAndroidTargetBinding
    {
        protected View TargetView
        {
            // A hard cast, so a target that is not an Android View throws here instead of being
            // skipped.
            get { return (View)Target; }
        }

        public ContentDescriptionConditionalBinding(object target) : base(target)
        {
        }

        public override Type TargetType => typeof(string);

        protected override void SetValueImpl(object target, object value)
        {
            TargetView.SetAccessibilityId(value as string);
        }
    }
}
