/*
 * A SurfaceView that shrinks its measured size to the largest rectangle of a requested
 * width:height ratio that fits in the space its parent offers. SetAspectRatio stores the ratio and
 * asks for a new layout pass. OnMeasure then applies the ratio, or takes the full offered size
 * when no ratio is set.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace DorvaLin.Android.Core.Features.BusinessCard.Scanner.Capture
{
    public class AutoFitSurfaceView : SurfaceView
    {
        private int _ratioWidth;
        private int _ratioHeight;

        public AutoFitSurfaceView(Context context)
            : this(context, null)
        {
        }

        public AutoFitSurfaceView(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public AutoFitSurfaceView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// Only the proportion matters, so 3:4 and 1080:1440 measure the same. A zero in either
        /// value turns fitting off, and a negative value throws.
        /// </summary>
        public void SetAspectRatio(int width, int height)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentException("Size cannot be negative.");
            }
            _ratioWidth = width;
            _ratioHeight = height;
            RequestLayout();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The base measurement is only a starting point; every branch below replaces it
            // through SetMeasuredDimension.
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            var width = MeasureSpec.GetSize(widthMeasureSpec);
            var height = MeasureSpec.GetSize(heightMeasureSpec);
            // A zero ratio means "unset", and this check also keeps the divisions below from
            // dividing by zero.
            if (_ratioWidth == 0 || _ratioHeight == 0)
            {
                SetMeasuredDimension(width, height);
            }
            else
            {
                // Keeps the full width when the width is below what the height would allow;
                // otherwise keeps the full height. Example: 1080x1920 with ratio 3:4 gives
                // 1080x1440. Integer division truncates.
                if (width < height * _ratioWidth / _ratioHeight)
                {
                    SetMeasuredDimension(width, width * _ratioHeight / _ratioWidth);
                }
                else
                {
                    SetMeasuredDimension(height * _ratioWidth / _ratioHeight, height);
                }
            }
        }
    }
}
