/*
 * Stacks its visible children vertically, gives each the same width and centres each one
 * horizontally inside the padding. OnMeasure measures every child that is not Gone at an exact
 * width and an unbounded height, then adds up their heights. That width is the available width
 * minus padding, capped by an optional maximum read from the layout attributes. OnLayout then
 * places the children from top to bottom in the same order, using those measured sizes.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace DorvaLin.Android.Core.Views.Custom
{
    [Register("dorvaLin.android.core.views.custom.LayoutCenterHorizontalStrechingViewGroup")]
    public class LayoutCenterHorizontalStrechingViewGroup : ViewGroup
    {
        /// <summary>
        /// Null when the attribute is missing or zero, which leaves the content width uncapped.
        /// </summary>
        private readonly int? _maxContentWidth;

        #region ViewGroup

        public LayoutCenterHorizontalStrechingViewGroup(Context context, IAttributeSet attributeSet) : base(context, attributeSet)
        {
            var attributes = context.ObtainStyledAttributes(attributeSet,
                Resource.Styleable.LayoutCenterHorizontalStrechingViewGroup);
            var maxWidth = attributes.GetDimensionPixelSize(
                Resource.Styleable.LayoutCenterHorizontalStrechingViewGroup_contentMaxWidth, 0);
            // The default of 0 passed to GetDimensionPixelSize stands for "not set", so an
            // explicit 0 also means no limit.
            _maxContentWidth = maxWidth != 0 ? maxWidth : (int?) null;
            attributes.Recycle();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var widthSize = MeasureSpec.GetSize(widthMeasureSpec);
            // The mode of the width spec is ignored and only its size is used. Example: a 1080 px
            // spec with 32 px padding on each side gives 1016, and a 600 px maximum then gives
            // each child exactly 600.
            var contentWidth = widthSize - PaddingLeft - PaddingRight;
            if (_maxContentWidth != null)
                contentWidth = Math.Min(contentWidth, _maxContentWidth.Value);

            var contentWidthMeasureSpec = MeasureSpec.MakeMeasureSpec(contentWidth, MeasureSpecMode.Exactly);
            var contentHeight = 0;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (child == null || child.Visibility == ViewStates.Gone)
                    continue;

                // An Unspecified height lets each child take its natural height.
                child.Measure(contentWidthMeasureSpec,
                    MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));

                contentHeight += child.MeasuredHeight;
            }

            // This view's own width is always the full spec size, and its height is the children's
            // total plus the vertical padding.
            SetMeasuredDimension(widthSize, contentHeight + PaddingTop + PaddingBottom);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var offsetY = PaddingTop;
            var viewWidth = r - l - PaddingLeft - PaddingRight;

            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                // Invisible children were measured and keep their vertical space here, because
                // both measure and layout skip only Gone.
                if (child == null || child.Visibility == ViewStates.Gone)
                    continue;

                // Example: with 1016 px of inner width and a 600 px child, posX = 32 + (1016 -
                // 600) / 2 = 240.
                var posX = PaddingLeft + (viewWidth - child.MeasuredWidth) / 2;
                child.Layout(posX, offsetY, posX + child.MeasuredWidth, offsetY + child.MeasuredHeight);

                offsetY += child.MeasuredHeight;
            }
        }

        #endregion
    }
}
