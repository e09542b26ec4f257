/*
 * A target binding that writes only null or empty strings into an EditText; any other string value
 * leaves the text untouched.
 */
using System;
using Android.Widget;
using Cirrious.MvvmCross.Binding.Droid.Target;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class EmptyStringPropagatingTargetBinding : MvxAndroidTargetBinding
    {
        public EmptyStringPropagatingTargetBinding(object target) : base(target)
        {
        }

        public override Type TargetType
        {
            get {return typeof(EditText);  }
        }

        protected override void SetValueImpl(object target, object value)
        {
            var editText = target as EditText;
            if (editText == null)
                return;

            var stringValue = value as string;
            // So a bound value of "abc" does nothing, while "" or null clears the field.
            if (string.IsNullOrEmpty(stringValue))
                editText.Text = stringValue;
        }
    }
}
