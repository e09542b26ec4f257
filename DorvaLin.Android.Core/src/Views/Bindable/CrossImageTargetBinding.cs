/*
 * Loads a bound ICrossImage into an ImageView. Each new value cancels the token of the previous
 * load and starts the new one with a fresh token, so a slow earlier load can be abandoned when the
 * binding changes. Decode limits come from the view when it is a ScalingImageView.
 */
using System;
using System.Threading;
using Android.Widget;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class CrossImageTargetBinding : MvxAndroidTargetBinding
    {
        private CancellationTokenSource _cancellationTokenSource;

        public CrossImageTargetBinding(object target) : base(target)
        {
        }

        public override Type TargetType => typeof(ICrossImage);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            LoadImage(value as ICrossImage, target as ImageView);
        }

        private void LoadImage(ICrossImage crossImage, ImageView imageView)
        {
            try
            {
                // Exceptions raised while cancelling, such as those thrown by callbacks registered
                // on the old token, are ignored so that the new load still starts.
                _cancellationTokenSource?.Cancel();
            }
            catch(Exception)
            {
            }
            _cancellationTokenSource = new CancellationTokenSource();
            var decodeOptions = CreateDecodeOptions(imageView);
            crossImage.SetToImageView(imageView, decodeOptions, _cancellationTokenSource.Token);
        }

        private CrossBitmapDecodeOptions CreateDecodeOptions(ImageView imageView)
        {
            var result = new CrossBitmapDecodeOptions();

            var scalingImageView = imageView as ScalingImageView;
            // Plain ImageViews get default options; for a ScalingImageView, only the bitmap limits
            // that are set are converted to cross-platform dimensions using the view's context.
            if (scalingImageView != null)
            {
                if (scalingImageView.BitmapMaxWidth.HasValue)
                    result.MaxWidth = scalingImageView.BitmapMaxWidth.Value.ToCrossDimension(imageView.Context);

                if (scalingImageView.BitmapMaxHeight.HasValue)
                    result.MaxHeight = scalingImageView.BitmapMaxHeight.Value.ToCrossDimension(imageView.Context);
            }

            return result;
        }
    }
}
