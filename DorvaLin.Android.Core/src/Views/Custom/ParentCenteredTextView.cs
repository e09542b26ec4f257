/*
 * A TextView that draws its own text so it appears centred across its parent's width rather than
 * its own, with an optional icon drawn right after the text. On the first draw OnDraw reads the
 * line height and the icon size and margin. It then either shortens text that does not fit beside
 * the icon, or computes an x offset that centres text plus icon within the parent and keeps them
 * inside this view. Setting RightIcon or RightIconVisible causes a redraw.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using Color = DorvaLin.Core.Base.Resource.Color;

namespace DorvaLin.Android.Core.Views.Custom
{
    [global::Android.Runtime.Register("dorvaLin.android.core.views.custom.ParentCenteredTextView")]
    public class ParentCenteredTextView : TextView
    {
        #region private members

        /// <summary>
        /// Set on the first OnDraw. The metrics below are read only at that point and cached
        /// afterwards.
        /// </summary>
        private bool _initialized;
        private int _lineHeight;
        private int _rightIconSize;
        private int _rightIconMargin;
        private Drawable _rightIconDrawable;
        private Paint _rightIconPaint;
        private string _rightIcon;
        private bool _rightIconVisible;

        public string RightIcon
        {
            get => _rightIcon;
            set
            {
                _rightIcon = value;
                // A null or empty name gives no drawable, and then no icon is drawn whatever
                // RightIconVisible says.
                _rightIconDrawable = LoadIcon(_rightIcon);
                Invalidate();
            }
        }

        public bool RightIconVisible
        {
            get => _rightIconVisible;
            set
            {
                _rightIconVisible = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Subclasses can return a tint colour. It is read only when the icon paint is first built
        /// during drawing.
        /// </summary>
        protected virtual Color? RightIconTintColor => null;

        #endregion

        #region constructors

        public ParentCenteredTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        #endregion

        #region Private methods

        private Drawable LoadIcon(string iconName)
        {
            if(string.IsNullOrEmpty(iconName))
                return null;
            
            var drawable = ContextExtensions.GetDrawable(Context, iconName);
            return drawable;
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (!_initialized)
            {
                InitializeCanvas();
            }

            var text = Text;
            var textWidth = Paint.MeasureText(Text);
            var width = MeasuredWidth;

            // The icon counts only when a drawable is loaded and it is visible. Its size plus
            // margin is taken off the width available for text.
            var hasIcon = _rightIconDrawable != null && RightIconVisible;
            var rightIconSpace = 0;
            if (hasIcon)
            {
                rightIconSpace = _rightIconSize + _rightIconMargin;
                width -= rightIconSpace;
            }

            // The baseline is set halfway between the view height and the height of a capital
            // letter, which centres capitals vertically. Example: height 48 and line height 16
            // give y = 32.
            var origin = new PointF(0, (float) (Height + _lineHeight) / 2);
            
            if (textWidth > width)
            {
                // Text too wide for the remaining width is cut with an end ellipsis and drawn from
                // x = 0.
                text = TextUtils.Ellipsize(text, Paint, width, TextUtils.TruncateAt.End);
            }
            else
            {
                // Without a parent View nothing is drawn at all.
                if (!(Parent is View parent))
                    return;

                var parentWidth = parent.Width;
                var textRest = textWidth + rightIconSpace;
                // start is in the parent's coordinates, and subtracting Left converts it to this
                // view's, with a floor of 0. Example: parent 1000, text plus icon 300 and Left 200
                // give start 350 and x 150.
                var start = (parentWidth - textRest) / 2;
                origin.X = Math.Max(0, start - Left);
                // When the centred text and icon would pass the right edge, they shift left by the
                // overflow. Example: Width 400, x 150 and 300 of content give diff -50, so x
                // becomes 100.
                var diff = Width - (origin.X + textRest);
                if (diff < 0)
                {
                    origin.X += diff;
                }
            }
            canvas.DrawText(text, origin.X, origin.Y, Paint);

            if (hasIcon)
            {
                if (_rightIconPaint == null && RightIconTintColor != null)
                {
                    _rightIconPaint = new Paint();
                    _rightIconPaint.SetColorFilter(new PorterDuffColorFilter(RightIconTintColor.Value.ToAndroidColor(),
                        PorterDuff.Mode.SrcIn));
                }

                var bitmap = _rightIconDrawable.GetBitmap();

                // The icon follows the text as drawn, so the shortened text is measured when it
                // was cut.
                var iconX = origin.X + Paint.MeasureText(text) + _rightIconMargin;
                // Centres the icon vertically on the measured height, using integer division.
                var iconY = (MeasuredHeight - _rightIconSize)/ 2;
                canvas.DrawBitmap(bitmap, iconX, iconY, _rightIconPaint);
            }
        }

        private void InitializeCanvas()
        {
            _initialized = true;
            Paint.Color = new global::Android.Graphics.Color(CurrentTextColor);
            var rect = new Rect();
            // The bounds of a single "A" give the capital-letter height used to centre the
            // baseline.
            Paint.GetTextBounds("A", 0, 1, rect);
            _lineHeight = rect.Height();

            _rightIconSize = Context.ConvertPointsToPixels(Dimensions.FormHeaderTitleRightIconSize);
            _rightIconMargin = Context.ConvertPointsToPixels(Dimensions.FormHeaderTitleRightIconMargin);
        }

        #endregion
    }
}
