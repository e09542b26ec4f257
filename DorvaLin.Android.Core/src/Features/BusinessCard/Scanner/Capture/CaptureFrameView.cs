/*
 * Draws the white outline of a business-card frame centered in the view, sized from the target
 * dimensions that the layout host pushes through OnUpdate. OnUpdate stores the target size and
 * resizes the view. Once OnSizeChanged sees the view reach that size, Invalidate recomputes the
 * rectangle from the margin, the orientation and the vertical-card flag, and OnDraw strokes it
 * only when the canvas matches the target. GetNormalizedPoints turns the rectangle into corner
 * coordinates between 0 and 1, reordered for a rotation angle. While a picture is being taken,
 * Invalidate does nothing, so the frame stays as it was.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Math = System.Math;

namespace DorvaLin.Android.Core.Features.BusinessCard.Scanner.Capture
{
    [Register("dorvaLin.android.core.businessCard.CaptureFrameView")]
    public sealed class CaptureFrameView : View, ICaptureSizeableView
    {
        /// <summary>
        /// Only the ratio between these two sides is used; the absolute values do not matter.
        /// </summary>
        private static readonly float[] CardSides = { 85f, 55f };

        private readonly Paint _paint;
        private Rect _rect;
        private OrientationHandler.Orientation _orientation;

        private bool _isCardVertical;

        private bool _pictureTaking;

        private int _targetWidth;
        private int _targetHeight;

        private readonly int _frameMargin;

        public CaptureFrameView(Context context) : this(context, null)
        {
        }

        public CaptureFrameView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public CaptureFrameView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            // The margin and stroke width are given in dp and converted to pixels once, at
            // construction.
            _frameMargin = CameraPreviewUtils.DpToPx(16, Resources);
            _isCardVertical = false;

            _paint = new Paint(PaintFlags.AntiAlias)
            {
                Color = Color.White
            };
            _paint.SetStyle(Paint.Style.Stroke);
            _paint.StrokeWidth = CameraPreviewUtils.DpToPx(2, Resources);
        }

        public Rect GetRect()
        {
            return _rect;
        }

        public OrientationHandler.Orientation GetOrientation()
        {
            return _orientation;
        }

        public class Point
        {
            public double X { get; }
            public double Y { get; }

            public Point(double x, double y)
            {
                X = x;
                Y = y;
            }
        }

        /// <summary>
        /// Each edge is divided by the view's current Width and Height. For example, a 1000x2000
        /// view with rect 100,500,900,1000 gives left 0.1, top 0.25, right 0.9, bottom 0.5. At
        /// angle 0 the first corner is (0.1, 0.25); at 90, x and y swap and it becomes (0.25, 0.1).
        /// Any angle other than 90, 180 or 270 uses the unrotated order. The method returns null
        /// when no rect has been computed.
        /// </summary>
        public Point[] GetNormalizedPoints(int angle)
        {
            if (_rect == null)
            {
                return null;
            }

            var height = Height;
            var width = Width;

            var points = new Point[4];

            var left = _rect.Left;
            var top = _rect.Top;
            var right = _rect.Right;
            var bottom = _rect.Bottom;

            double normalizedLeft = (double) left / width;
            double normalizedTop = (double) top / height;
            double normalizedRight = (double) right / width;
            double normalizedBottom = (double) bottom / height;

            if (angle == 90)
            {
                points[0] = new Point(normalizedTop, normalizedLeft);
                points[1] = new Point(normalizedBottom, normalizedLeft);
                points[2] = new Point(normalizedBottom, normalizedRight);
                points[3] = new Point(normalizedTop, normalizedRight);
            }
            else if (angle == 270)
            {
                points[0] = new Point(1 - normalizedBottom, normalizedLeft);
                points[1] = new Point(1 - normalizedTop, normalizedLeft);
                points[2] = new Point(1 - normalizedTop, normalizedRight);
                points[3] = new Point(1 - normalizedBottom, normalizedRight);
            }
            else if (angle == 180)
            {
                points[0] = new Point(normalizedRight, 1 - normalizedBottom);
                points[1] = new Point(normalizedLeft, 1 - normalizedBottom);
                points[2] = new Point(normalizedLeft, 1 - normalizedTop);
                points[3] = new Point(normalizedRight, 1 - normalizedTop);
            }
            else
            {
                points[0] = new Point(normalizedLeft, normalizedTop);
                points[1] = new Point(normalizedRight, normalizedTop);
                points[2] = new Point(normalizedRight, normalizedBottom);
                points[3] = new Point(normalizedLeft, normalizedBottom);
            }

            return points;
        }

        public void InitOrientation(OrientationHandler.Orientation orientation)
        {
            // Unlike SetOrientation, this does not invalidate, so the rect changes only at the
            // next Invalidate.
            _orientation = orientation;
        }

        public void SetOrientation(OrientationHandler.Orientation orientation)
        {
            _orientation = orientation;
            Invalidate();
        }

        public void SetCardVertical(bool cardIsVertical)
        {
            _isCardVertical = cardIsVertical;
            Invalidate();
        }

        public void SetPictureTaking(bool pictureTaking)
        {
            // No redraw happens here. While the flag is true, Invalidate returns early, so
            // orientation or card changes made in the meantime take effect only on an Invalidate
            // after the flag is cleared.
            _pictureTaking = pictureTaking;
        }

        /// <summary>
        /// The margin is taken off the target size; if nothing positive remains, the frame is
        /// cleared.
        /// </summary>
        private void CalculateRect()
        {
            // The margin is subtracted once per dimension, not per side, so after centering each
            // edge is inset by at least half the margin.
            var maxWidth = _targetWidth - _frameMargin;
            var maxHeight = _targetHeight - _frameMargin;

            if (maxWidth <= 0 || maxHeight <= 0)
            {
                _rect = null;
                return;
            }

            float centerX = _targetWidth / 2f;
            float centerY = _targetHeight / 2f;

            float[] sides;

            // In portrait, the arguments put the 85 side horizontal and the 55 side vertical; in
            // other orientations they are swapped. CalculateRectSides then swaps them again when
            // the card is vertical.
            if (_orientation == OrientationHandler.Orientation.Portrait ||
                _orientation == OrientationHandler.Orientation.ReversePortrait)
            {
                sides = CalculateRectSides(maxWidth, maxHeight, CardSides[0], CardSides[1]);
            }
            else
            {
                sides = CalculateRectSides(maxWidth, maxHeight, CardSides[1], CardSides[0]);
            }

            float offsetX = centerX - sides[0] / 2;
            float offsetY = centerY - sides[1] / 2;

            _rect = new Rect((int) offsetX,
                           (int) offsetY,
                           (int) (offsetX + sides[0]),
                           (int) (offsetY + sides[1]));
        }

        /// <summary>
        /// Computes the width that would fill maxHeight and the height that would fill maxWidth at
        /// the given ratio. It then keeps whichever pair fits inside the box.
        /// </summary>
        private float[] CalculateRectSides(int maxWidth, int maxHeight, float ratioWidth, float ratioHeight)
        {
            float[] sides = new float[2];

            if (_isCardVertical)
            {
                sides[0] = maxHeight / (ratioWidth / ratioHeight);
                sides[1] = maxWidth / (ratioHeight / ratioWidth);
            }
            else
            {
                sides[0] = maxHeight / (ratioHeight / ratioWidth);
                sides[1] = maxWidth / (ratioWidth / ratioHeight);
            }

            // Example, not vertical, maxWidth 1000, maxHeight 2000, ratio 85:55: the width from
            // the height is about 3091, which is at least 1000, so the width is clamped to 1000
            // and the height stays at about 647. If the width from the height fits instead, the
            // height becomes maxHeight.
            if (sides[0] >= maxWidth)
            {
                sides[0] = maxWidth;
            }
            else 
            {
                sides[1] = maxHeight;
            }

            return sides;
        }

        /// <summary>
        /// Receives the new target size from the layout host.
        /// </summary>
        public void OnUpdate(int width, int height, int oldWidth, int oldHeight)
        {
            // LayoutParameters must already be set, as it is for a view inside a parent; otherwise
            // setting Width throws.
            _targetWidth = width;
            _targetHeight = height;

            ViewGroup.LayoutParams parameters = LayoutParameters;
            parameters.Width = width;
            parameters.Height = height;
            LayoutParameters = parameters;

            // Posting defers the layout request to a later pass of the UI thread's message loop.
            Post(RequestLayout);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            // The rect is recomputed only once the view actually has the pushed target size,
            // because CalculateRect works from the target values rather than the current size.
            if (w == _targetWidth && h == _targetHeight)
            {
                Invalidate();
            }
        }

        public override void Invalidate()
        {
            // While a picture is being taken, both the recalculation and the redraw request are
            // skipped.
            if (_pictureTaking)
            {
                return;
            }

            CalculateRect();
            base.Invalidate();
        }
        
        protected override void OnDraw(Canvas canvas)
        {
            // Drawing is skipped while the canvas size still differs from the target, for example
            // between OnUpdate and the following layout pass.
            if (canvas.Width != _targetWidth ||
                canvas.Height != _targetHeight)
            {
                return;
            }

            if (_rect != null)
            {
                canvas.DrawRect(_rect, _paint);
            }
        }
    }
}
