/*
 * Shutter button that inflates its own layout and pads the inner image by 6 dp. It shows a
 * disabled state by turning off Enabled and dimming the image to half opacity; Enable restores
 * both.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace DorvaLin.Android.Core.Features.BusinessCard.Scanner.Capture
{
    [Register("dorvaLin.android.core.businessCard.TakePictureButtonView")]
    public class TakePictureButtonView : FrameLayout
    {
        private ImageView _imgButton;

        public TakePictureButtonView(Context context) : this(context, null)
        {
        }

        public TakePictureButtonView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public TakePictureButtonView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init(context);
        }

        private void Init(Context context)
        {
            // Passing this as the root attaches the inflated views to this FrameLayout, so the
            // following FindViewById finds the image inside it.
            Inflate(context, Resource.Layout.BusinessCardCapture_TakePictureButton, this);

            _imgButton = FindViewById<ImageView>(Resource.Id.cardScannerTakePictureButtonImgButton);

            int padding = CameraPreviewUtils.DpToPx(6, Resources);
            _imgButton.SetPadding(padding, padding, padding, padding);
        }

        public void Disable()
        {
            Enabled = false;
            _imgButton.Alpha = 0.5f;
        }

        public void Enable()
        {
            Enabled = true;
            _imgButton.Alpha = 1;
        }
    }
}
