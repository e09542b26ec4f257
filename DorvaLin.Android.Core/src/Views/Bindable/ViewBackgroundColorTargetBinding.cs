/*
 * Sets a view's background color from a bound Android Color value.
 */
using Android.Graphics;
using Android.Views;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;
using System;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class ViewBackgroundColorTargetBinding : MvxAndroidTargetBinding
    {
        public ViewBackgroundColorTargetBinding(object view) : base(view)
        {
        }

        public override Type TargetType => typeof(Color);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        /// <summary>
        /// The value is unboxed directly to Android Color, so other color types cannot be bound
        /// here.
        /// </summary>
        protected override void SetValueImpl(object target, object value)
        {
            ((View)target)?.SetBackgroundColor((Color)value);
        }
    }
}
