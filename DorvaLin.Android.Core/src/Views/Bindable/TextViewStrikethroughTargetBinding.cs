/*
 * Toggles strikethrough on a TextView from a bound boolean by setting or clearing one paint flag.
 */
using Android.Graphics;
using Android.Widget;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;
using System;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class TextViewStrikethroughTargetBinding : MvxAndroidTargetBinding
    {
        public TextViewStrikethroughTargetBinding(object textView) : base(textView)
        {
        }

        public override Type TargetType => typeof(bool);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            // Targets that are not TextViews and values that are not booleans are ignored.
            if (target is TextView textView && value is bool faded)
            {
                // Only the strikethrough bit changes; other paint flags, such as underline, are
                // kept.
                textView.PaintFlags = faded ?
                     textView.PaintFlags | PaintFlags.StrikeThruText :
                    textView.PaintFlags & ~PaintFlags.StrikeThruText;
            }
        }
    }
}
