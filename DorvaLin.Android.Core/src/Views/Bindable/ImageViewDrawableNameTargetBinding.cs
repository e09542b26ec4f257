/*
 * One-way binding that sets an ImageView's drawable from a name supplied by the view model, looked
 * up through a GetDrawable extension on the application context.
 */
using System;
using Android.Graphics.Drawables;
using Android.Widget;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;
using DorvaLin.Android.Core.Util;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Android.Core.Views.Bindable
{
    public class ImageViewDrawableNameTargetBinding : MvxAndroidTargetBinding
    {
        public ImageViewDrawableNameTargetBinding(object target)
            : base(target)
        {
        }

        public override Type TargetType => typeof (string);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            string viewModelDrawableName = value as string;
            var imageView = target as ImageView;

            // A null or empty name, or a target that is not an ImageView, leaves the current image
            // in place instead of clearing it.
            if (imageView == null || string.IsNullOrEmpty(viewModelDrawableName))
                return;

            Drawable drawable = AndroidGlobals.ApplicationContext.GetDrawable(viewModelDrawableName);
            imageView.SetImageDrawable(drawable);
        }
    }
}
