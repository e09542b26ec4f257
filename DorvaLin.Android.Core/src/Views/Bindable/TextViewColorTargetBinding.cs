/*
 * Sets a TextView's text color from a bound Android Color value.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;
using System;

namespace DorvaLin.Android.Core.Views.Bindable
{
	public class TextViewColorTargetBinding : MvxAndroidTargetBinding
	{
		public TextViewColorTargetBinding(object textView) : base(textView)
		{
		}

        public override Type TargetType => typeof(Color);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
		{
			var textView = (TextView)target;

            // The value is unboxed directly to Color, so it must be an Android Color.
            textView?.SetTextColor((Color)value);
		}
	}
}
