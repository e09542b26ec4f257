/*
 * A TextureView that sizes itself to a requested width:height ratio inside the space its parent
 * offers. SetAspectRatio stores the ratio and requests a layout only when the current size does
 * not already match it. NeedToResize stays true from that request until the next OnMeasure.
 * OnMeasure fits the largest rectangle of the ratio into the measure spec.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace DorvaLin.Android.Core.Features.BusinessCard.Scanner.Capture
{
    /// <summary>
    /// Register gives the Java class name the Android runtime uses for this type, so layouts must
    /// refer to the view by that name.
    /// </summary>
    [Register("dorvaLin.android.core.businessCard.AutoFitTextureView")]
    public class AutoFitTextureView : TextureView
    {
        private int _ratioWidth;
        private int _ratioHeight;

        public bool NeedToResize { get; private set; }

        public AutoFitTextureView(Context context)
            : this(context, null)
        {
        }

        public AutoFitTextureView(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public AutoFitTextureView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        public void SetAspectRatio(int width, int height)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentException("Size cannot be negative.");
            }
            _ratioWidth = width;
            _ratioHeight = height;
            var viewWidth = Width;
            var viewHeight = Height;
            // A view not yet laid out always triggers a layout. Otherwise the ratios are compared
            // as floats: at 1080x1440 with 3:4, both give 0.75 and no layout is requested.
            if (viewWidth == 0 || viewHeight == 0 || (float) viewWidth/viewHeight != (float) _ratioWidth/_ratioHeight)
            {
                NeedToResize = true;
                RequestLayout();
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            // Cleared on every measure pass, including passes not triggered by SetAspectRatio.
            NeedToResize = false;

            var width = MeasureSpec.GetSize(widthMeasureSpec);
            var height = MeasureSpec.GetSize(heightMeasureSpec);
            if (_ratioWidth == 0 || _ratioHeight == 0)
            {
                SetMeasuredDimension(width, height);
            }
            else
            {
                // Example in landscape: 1920x1080 with 4:3 gives 1080*4/3 = 1440. Since 1920 is
                // not below 1440, the height is kept and the view measures 1440x1080.
                if (width < height*_ratioWidth/_ratioHeight)
                {
                    SetMeasuredDimension(width, width*_ratioHeight/_ratioWidth);
                }
                else
                {
                    SetMeasuredDimension(height*_ratioWidth/_ratioHeight, height);
                }
            }
        }
    }
}
