/*
 * Shows an optional app logo centered in a wrap-content frame. The constructor adds an image view
 * sized to the maximum logo box. When a logo is given, it is decoded into that view, capped to the
 * same width and height; with no logo the frame stays empty.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using DorvaLin.CrossApp.Core.Pages.Controls;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Android.Core.Views.Controls.App
{
    public class AppLogoControl : FrameLayout, ICrossAppLogoControl
    {
        public bool Visible { get => Visibility == ViewStates.Visible; set => Visibility = value ? ViewStates.Visible : ViewStates.Gone; }


        public AppLogoControl(Context context, ICrossImage logo) : base(context)
        {
            LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

            var logoView = CreateImageView();
            AddView(logoView);

            // Decode limits match the image view's box, so the bitmap is capped to the size it is
            // shown at and scaled for the display.
            logo?.SetToImageView(logoView, new CrossBitmapDecodeOptions
                                                   {
                                                       MaxWidth  = new CrossDimension(Dimensions.AppLogoMaxWidth),
                                                       MaxHeight = new CrossDimension(Dimensions.AppLogoMaxHeight),
                                                       ScaleToDisplay = true
                                                   });
        }


        private ImageView CreateImageView()
        {
            var imageView = new ImageView(Context);
            // FitCenter keeps the logo's aspect ratio inside the fixed box, centered.
            imageView.SetScaleType(ImageView.ScaleType.FitCenter);
            // Converts the point sizes to pixels, so the box keeps the same physical size across
            // screen densities.
            var layoutParams = new FrameLayout.LayoutParams(Context.ConvertPointsToPixels((int) Dimensions.AppLogoMaxWidth),
                                                            Context.ConvertPointsToPixels((int) Dimensions.AppLogoMaxHeight))
            { Gravity = GravityFlags.Center };
            imageView.LayoutParameters = layoutParams;
            return imageView;
        }
    }
}
