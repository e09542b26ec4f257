/*
 * Draws one line of text and an optional trailing icon itself, without calling the base TextView
 * drawing, and ends the text with an ellipsis when the content is too wide. When the content fits,
 * it is placed at the left, at the right, or, for any other Alignment, centred against the parent
 * view's width rather than its own, then pulled back inside its own bounds. Line height and icon
 * metrics are read once, on the first draw, and each property setter calls Invalidate so the next
 * OnDraw uses the new value.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using AndroidX.AppCompat.Widget;
using System;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Android.Core.Views.Custom
{
    [Register("dorvaLin.android.core.views.custom.ParentAlignedTextView")]
    public class ParentAlignedTextView : AppCompatTextView
    {
        #region Instance Fields
        
        /// <summary>
        /// Set on the first OnDraw; until then the line height and icon metrics below stay at zero.
        /// </summary>
        private bool _initialized;
        private int _lineHeight;
        private int _rightIconSize;
        private int _rightIconMargin;
        private Drawable _rightIconDrawable;
        private Paint _rightIconPaint;

        private string _rightIcon;
        private bool _rightIconVisible;
        private Alignment _alignment;

        #endregion

        #region Properties

        public string RightIcon
        {
            get => _rightIcon;
            set
            {
                _rightIcon = value;
                // The drawable is resolved once, here; a null or empty name clears it, which hides
                // the icon even when RightIconVisible is true.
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
        /// Subclasses override this to tint the icon; null leaves it untinted. The paint built from
        /// a non-null value is cached, so later values are not read again.
        /// </summary>
        protected virtual global::DorvaLin.Core.Base.Resource.Color? RightIconTintColor => null;

        public Alignment Alignment
        {
            get => _alignment;
            set
            {
                _alignment = value;           
                Invalidate();
            }
        }

        #endregion

        #region Constructors

        public ParentAlignedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        #endregion

        #region Members

        private Drawable LoadIcon(string iconName)
        {
            if (string.IsNullOrEmpty(iconName))
                return null;

            return Context.GetDrawable(iconName);
        }

        #endregion

        #region Protected Methods

        protected override void OnDraw(Canvas canvas)
        {
            if (!_initialized)
                InitializeCanvas();

            var text = Text;
            var textWidth = Paint.MeasureText(Text);
            var maxTextWidth = MeasuredWidth;
            var showRightIcon = _rightIconDrawable != null && RightIconVisible;

            var rightIconWidth = 0;
            if (showRightIcon)
            {
                rightIconWidth = _rightIconSize + _rightIconMargin;
                maxTextWidth -= rightIconWidth; 
            }

            // Y is the text baseline: half the view height plus half the height of a capital
            // letter. For example, Height 48 and _lineHeight 16 give 32, which centres an
            // uppercase glyph vertically.
            var position = new PointF(0, (Height + _lineHeight) / 2f);
            if (textWidth > maxTextWidth)
            {
                // When the text overflows, X stays 0 and Alignment is ignored; the icon then
                // follows the shortened text.
                text = TextUtils.Ellipsize(text, Paint, maxTextWidth, TextUtils.TruncateAt.End);
            }
            else
            {
                var contentWidth = textWidth + rightIconWidth;

                if (Alignment == Alignment.LEFT)
                {
                    position.X = 0;
                }
                else if (Alignment == Alignment.RIGHT)
                {
                    position.X = MeasuredWidth - contentWidth;
                }
                else
                {
                    // Centring needs the parent's width; if the parent is not a View, nothing is
                    // drawn at all.
                    if (Parent is not global::Android.Views.View parent)
                        return;

                    // Centres the content within the parent, converts to local coordinates by
                    // subtracting Left, clamps at 0, then shifts left by any overhang past the
                    // right edge. With parent 400, content 100, Left 0 and Width 200, X starts at
                    // 150, overhangs by 50, and becomes 100.
                    var xPosX = (parent.Width - contentWidth) / 2;
                    position.X = System.Math.Max(0f, xPosX - Left);
                    var overhang = Width - (position.X + contentWidth);
                    if (overhang < 0)
                        position.X += overhang;
                }
            }

            canvas.DrawText(text, position.X, position.Y, Paint);

            if (showRightIcon)
            {
                if (_rightIconPaint == null)
                {
                    if (RightIconTintColor != null)
                    {
                        _rightIconPaint = new Paint();
                        _rightIconPaint.SetColorFilter(new PorterDuffColorFilter(RightIconTintColor.Value.ToAndroidColor(), PorterDuff.Mode.SrcIn));
                    }
                }

                var icon = _rightIconDrawable.GetBitmap();
                // Measures the text that was actually drawn, which may be shortened, so the icon
                // sits right after it.
                var iconLeft = position.X + Paint.MeasureText(text) + _rightIconMargin;
                int iconTop = (MeasuredHeight - _rightIconSize) / 2;
                canvas.DrawBitmap(icon, iconLeft, iconTop, _rightIconPaint);
            }
        }

        private void InitializeCanvas()
        {
            _initialized = true;
            Paint.Color = new global::Android.Graphics.Color(CurrentTextColor);

            var bounds = new Rect();
            // The bounds of a capital A give the line height used to place the baseline.
            Paint.GetTextBounds("A", 0, 1, bounds);
            _lineHeight = bounds.Height();
            _rightIconSize = Context.ConvertPointsToPixels(Dimensions.FormHeaderTitleRightIconSize);
            _rightIconMargin = Context.ConvertPointsToPixels(Dimensions.FormHeaderTitleRightIconMargin);
        }

        #endregion
    }
}
