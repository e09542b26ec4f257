/*
 * Builds a full-screen entry page: it inflates a shared layout holding an image and a content
 * area, then lets a subclass inflate, look up and bind its own content. Tablets lay the children
 * out horizontally and phones vertically. On phones in landscape the image is hidden; otherwise it
 * is decoded at a reduced size once the view has been laid out. Views a subclass puts into
 * ItemsWithMaxWidth are first stretched to match their parent and then, after layout, capped at a
 * maximum width. The same size adjustments run again on every configuration change.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using Colors = DorvaLin.Core.Base.Resource.Colors;


namespace DorvaLin.Android.Core.Views.Entry
{
    public abstract class EntryFrame<T> : BindingOwnerLinearLayout, IMvxBindingContextOwner
    {
        protected LinearLayout Content;
        protected ImageView ImageView;
        protected bool IsTablet;
        /// <summary>
        /// Stays empty unless a subclass adds views to it; when it is empty, both width adjustments
        /// do nothing.
        /// </summary>
        protected List<View> ItemsWithMaxWidth = new List<View>();

        /// <summary>
        /// Assigned at the end of the constructor, after SetImage has already been posted; it is
        /// read only when that posted call runs.
        /// </summary>
        private int _imageId;

        protected abstract void InflateContentView();
        protected abstract void StoreContentViews();
        protected abstract void SetBindings(T viewModel);

        public IMvxBindingContext BindingContext { get; set; }

        public EntryFrame(Context context, T viewModel)
            : base(context)
        {
            // The subclass hooks are called from this base constructor, so they run before any
            // subclass constructor body. The order matters because each step uses views found by
            // the step before it.
            Initialize(context);
            StoreCommonViews();
            InflateContentView();
            StoreContentViews();
            SetBindings(viewModel);
            DoSizeDependantAdjustments(context.Resources.Configuration);

            _imageId = Context.GetThemedResourceId(Resource.Attribute.IntroductionImageSrc);
        }

        private void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.EntryFrame, this);
            IsTablet = Resources.GetBoolean(Resource.Boolean.isTablet);
            LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            Orientation = IsTablet ? global::Android.Widget.Orientation.Horizontal : global::Android.Widget.Orientation.Vertical;
            SetBackgroundColor(Colors.FormBackground.ToAndroidColor());
        }

        private void StoreCommonViews()
        {
            ImageView = FindViewById<ImageView>(Resource.Id.Image);
            Content = FindViewById<LinearLayout>(Resource.Id.Content);
        }

        private void DoSizeDependantAdjustments(Configuration newConfig)
        {
            ShowHideImage(newConfig);
            SetButtonWidthsToMatchParent();
            // AdjustSizes is posted so it runs after the next layout pass, when item widths have
            // been measured. The reset to MatchParent comes first so items can grow again after a
            // rotation before they are capped.
            Post(AdjustSizes);
        }

        protected virtual void ShowHideImage(Configuration newConfig)
        {
            // Show image on phone only when in portrait.
            ImageView.Visibility = !IsTablet && newConfig.Orientation == global::Android.Content.Res.Orientation.Landscape ? ViewStates.Gone : ViewStates.Visible;
            // The image is decoded only once; if a drawable is already set, showing the image
            // again after a rotation reuses it. The decode is posted so the view may have its size
            // by the time it runs.
            if (ImageView.Visibility == ViewStates.Visible && ImageView.Drawable == null)
            {
                ImageView.Post(SetImage);
            }
        }

        private void SetButtonWidthsToMatchParent()
        {
            foreach (View view in ItemsWithMaxWidth)
            {
                view.LayoutParameters.Width = ViewGroup.LayoutParams.MatchParent;
                view.RequestLayout();
            }
        }

        private void AdjustSizes()
        {
            EnsureButtonMaxWidth();
        }

        //Requires all buttons to have exact the same width.
        private void EnsureButtonMaxWidth()
        {
            if (!ItemsWithMaxWidth.Any())
            {
                return;
            }

            int maxWidth = Resources.GetDimensionPixelSize(Resource.Dimension.IntroductionButtonMaxWidth);
            // Example: with a 400 px maximum and a first item measured at 600 px, every item is
            // set to 400 px. At 350 px nothing changes and the items keep MatchParent.
            if (ItemsWithMaxWidth[0].Width > maxWidth)
            {
                foreach (View itemWithMaxWidth in ItemsWithMaxWidth)
                {
                    itemWithMaxWidth.LayoutParameters.Width = maxWidth;
                    itemWithMaxWidth.RequestLayout();
                }
            }

            RequestLayout();
        }

        protected override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            DoSizeDependantAdjustments(newConfig);
        }

        private void SetImage()
        {
            // Visibility may have changed between posting and running, so a hidden image is not
            // decoded.
            if (ImageView.Visibility == ViewStates.Gone)
            {
                return;
            }

            ImageView.SetImageBitmap(GetDownsizedImage());
        }

        private Bitmap GetDownsizedImage()
        {
            int sampleSize = CalculateSampleSizeForTheImageToBeNotSmallerThanTheImageView();

            var options = new BitmapFactory.Options
            {
                InJustDecodeBounds = false,
                InSampleSize = sampleSize
            };

            return BitmapFactory.DecodeResource(Resources, _imageId, options);
        }

        private int CalculateSampleSizeForTheImageToBeNotSmallerThanTheImageView()
        {
            int w = ImageView.Width;
            int h = ImageView.Height;

            // Image hasn't been drawn yet. Returning the smallest possible sample size.
            if (w == 0 || h == 0)
            {
                return 1;
            }

            // Decode image size and return the largest sample size the image can have not to become smaller than the ImageView.
            var bitmapSizeOptions = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeResource(Resources, _imageId, bitmapSizeOptions);

            int heightRatio = bitmapSizeOptions.OutWidth;
            int widthRatio = bitmapSizeOptions.OutHeight;
            int sampleSize = 1;

            // Doubles the sample size while the bitmap, divided by the next size, still covers the
            // view in both width and height. Example: a 300x200 view and a 1280x960 image give
            // 640x480 at 2 and 320x240 at 4, which are both large enough, but 160x120 at 8 is too
            // small, so 4 is returned.
            for (int nextSampleSize = 2; w <= heightRatio / nextSampleSize && h <= widthRatio / nextSampleSize; nextSampleSize *= 2)
            {
                sampleSize = nextSampleSize;
            }

            return sampleSize;
        }
    }
}
