/*
 * Draws the thumb of a horizontal scroll bar for a table whose content is wider than the view.
 * Position and MaxPosition are set from outside, and each setter invalidates so the thumb is
 * redrawn. OnDraw treats the visible width plus MaxPosition as the full content width. From that
 * it derives the thumb's width and where it starts.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using DorvaLin.Core.Framework.Common.View;

namespace DorvaLin.Android.Core.Views.Widget.Table
{
    [Register("dorvaLin.android.core.views.widget.table.RenderableTableHorizontalScrollBarView")]
    public class RenderableTableHorizontalScrollBarView : View
    {
        private int _position;
        private int _maxPosition;
        
        public int Position 
        {
            get => _position;
            
            // Any assignment triggers a redraw, even when the value does not change.
            set
            {
                _position = value;
                Invalidate();
            }
        }
        
        public int MaxPosition 
        {
            get => _maxPosition;
            
            set
            {
                _maxPosition = value;
                Invalidate();
            }
        }
        
        public RenderableTableHorizontalScrollBarView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public RenderableTableHorizontalScrollBarView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        /// <summary>
        /// Static, so one paint is shared by every instance.
        /// </summary>
        private static readonly Paint ScrollBarThumbPaint = new Paint
        {
            Color = new Color(184, 184, 184, 204)
        };

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // With MaxPosition 0 nothing can scroll, so no thumb is drawn; the second check also
            // avoids dividing by zero.
            var scrollableWidth = canvas.Width + MaxPosition;
            if (MaxPosition == 0 || scrollableWidth == 0)
            {
                return;
            }
            
            // Thumb width is the visible share of the content. For a 300 wide canvas and
            // MaxPosition 300, the content is 600 wide and the thumb is 150 wide.
            double newHorizontalScrollBarThumbWidth = canvas.Width * (canvas.Width / (double)scrollableWidth);
            // Position is mapped onto the free track. Continuing the example, Position 150 gives
            // 0.5 of 150, so the thumb spans from 75 to 225.
            double newHorizontalScrollBarThumbStart = ((double)Position / MaxPosition) * (canvas.Width - newHorizontalScrollBarThumbWidth);

            var newRect = new Rect(
                (int)newHorizontalScrollBarThumbStart, 
                canvas.Height, 
                (int)(newHorizontalScrollBarThumbStart + newHorizontalScrollBarThumbWidth), 
                0
            );
            
            canvas.DrawRect(newRect, ScrollBarThumbPaint);
        }
    }
}
