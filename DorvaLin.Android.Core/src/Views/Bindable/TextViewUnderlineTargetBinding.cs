/*
 * Adds underlining to a TextView when the bound boolean is true.
 */
using Android.Graphics;
using Android.Widget;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;
using System;

namespace DorvaLin.Android.Core.Views.Bindable
{
	public class TextViewUnderlineTargetBinding : MvxAndroidTargetBinding
	{
		public TextViewUnderlineTargetBinding(object view) : base(view)
		{
		}

        public override Type TargetType => typeof(bool);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
		{
			var textView = (TextView)target;
			// Only true changes the view; false leaves the paint flags as they are.
			if ((bool)value)
			{
				textView.PaintFlags |= PaintFlags.UnderlineText;
			}
		}
	}
}
