/*
 * Shows a bound TranslationProperty as a TextView's text through the type's explicit string
 * conversion.
 */
using Android.Widget;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;
using System;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class TranslationPropertyTargetBinding : MvxAndroidTargetBinding
    {
        public TranslationPropertyTargetBinding(object view) : base(view) { }

        public override Type TargetType => typeof(TranslationProperty);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            // A target that is not a TextView, or a value that is not a TranslationProperty,
            // leaves the text unchanged.
            if (!(target is TextView view))
                return;

            if (!(value is TranslationProperty property))
                return;

            view.Text = (string)property;
        }
    }
}
