/*
 * Darkening overlay shown during capture. It fills itself black and clears the rectangle given by
 * SetRect, which leaves a transparent hole over the card area. Show and Hide fade its alpha to 0.7
 * or to 0 over 200 ms. OnUpdate resizes it to the size pushed by the layout host.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace DorvaLin.Android.Core.Features.BusinessCard.Scanner.Capture
{
    [Register("dorvaLin.android.core.businessCard.CaptureShutterView")]
    public class CaptureShutterView : View, ICaptureSizeableView
    {
        private Rect _rect;

        private readonly Paint _paint = new Paint();
        
        public CaptureShutterView(Context context) : this(context, null)
        {
        }

        public CaptureShutterView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public CaptureShutterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        private void Init()
        {
            // The view starts fully transparent, so nothing is visible until Show.
            Alpha = 0;
            // The Clear transfer mode makes the rect draw transparent pixels over the black fill.
            _paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.Clear));
        }

        public void SetRect(Rect rect)
        {
            _rect = rect;
            Invalidate();
        }

        public void Show()
        {
            ObjectAnimator.OfFloat(this, "alpha", 0.7f)
                          .SetDuration(200)
                          .Start();
        }

        public void Hide()
        {
            ObjectAnimator.OfFloat(this, "alpha", 0)
                          .SetDuration(200)
                          .Start();
        }

        protected override void OnDraw(Canvas canvas)
        {
            // Until a rect is set, nothing is drawn, not even the black fill.
            if (_rect != null)
            {
                canvas.DrawRGB(0, 0, 0);
                canvas.DrawRect(_rect, _paint);
            }
        }

        /// <summary>
        /// LayoutParameters must already be set; otherwise setting Width throws.
        /// </summary>
        public void OnUpdate(int width, int height, int oldWidth, int oldHeight)
        {
            var parameters = LayoutParameters;
            parameters.Width = width;
            parameters.Height = height;
            LayoutParameters = parameters;
        }
    }
}
