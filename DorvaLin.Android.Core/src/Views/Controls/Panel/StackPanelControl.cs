/*
 * Lays out child views in a single row or column, in child order, with a fixed gap between them
 * and each child centered across the other axis. Measuring first forces every child to one shared
 * cross-axis size, capped by the padded parent size, FixedItemDimension and the
 * contentMaxDimension attribute, and then sums the main-axis sizes. Layout walks the children in
 * the same order with the same skip rules, so the positions add up to the measured total. Gone
 * children and children measuring zero on the main axis take no space and get no gap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Common.Controls.Panel;
using DorvaLin.Core.Framework.Common.Controls;
using Android.Content;
using Android.Views;
using Android.Util;
using Android.Runtime;
using DorvaLin.Android.Core.Util;

namespace DorvaLin.Android.Core.Views.Controls.Panel
{
    [Register("dorvaLin.android.core.views.controls.panel.StackPanelControl")]
    public class StackPanelControl : ViewGroup, ICrossStackPanelControl
    {
        #region Enums

        public enum LayoutOrientation
        {
            Vertical,
            Horizontal
        }

        #endregion

        #region Private state

        /// <summary>
        /// Pixel cap on the cross-axis child size, read from the contentMaxDimension attribute. An
        /// absent or zero attribute, or the context-only constructor, leaves it null, which means
        /// no cap.
        /// </summary>
        private readonly int? _maxDimension;

        #endregion

        #region Properties

        public bool Visible
        {
            get { return Visibility == ViewStates.Visible; }
            set { Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
        }

        /// <summary>
        /// In points; converted to pixels on each measure and layout pass.
        /// </summary>
        public float ItemSpacing { get; set; }

        /// <summary>
        /// Optional cap on the shared cross-axis size, applied together with the parent size and
        /// _maxDimension; the smallest of these wins.
        /// </summary>
        protected int? FixedItemDimension { get; set; }

        /// <summary>
        /// Defaults to Vertical, the first enum value; setting it does not request a new layout by
        /// itself.
        /// </summary>
        public LayoutOrientation Orientation { get; set; }

        #endregion

        #region Constructors

        public StackPanelControl(Context context) : base(context)
        {
        }

        public StackPanelControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _maxDimension = GetMaxDimension(context, attrs);
        }

        public StackPanelControl(Context context, IAttributeSet attrs, int defStyleAttr) :
            base(context, attrs, defStyleAttr)
        {
            _maxDimension = GetMaxDimension(context, attrs);
        }

        public StackPanelControl(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) :
            base(context, attrs, defStyleAttr, defStyleRes)
        {
            _maxDimension = GetMaxDimension(context, attrs);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Reads contentMaxDimension as pixels from the styled attributes and recycles the array
        /// before returning; a value of 0 is treated as unset.
        /// </summary>
        private int? GetMaxDimension(Context context, IAttributeSet attrs)
        {
            var typedAttributeArray = context.ObtainStyledAttributes(
                attrs, Resource.Styleable.StackPanelControl);
            var maxDimension = typedAttributeArray.GetDimensionPixelSize(
                Resource.Styleable.StackPanelControl_contentMaxDimension, 0);
            typedAttributeArray.Recycle();
            return maxDimension == 0 ? null : (int?) maxDimension;
        }

        #endregion

        #region Overrides

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            switch (Orientation)
            {
                case LayoutOrientation.Vertical:
                    MeasureVertical(widthMeasureSpec, heightMeasureSpec);
                    break;
                case LayoutOrientation.Horizontal:
                    MeasureHorizontal(widthMeasureSpec, heightMeasureSpec);
                    break;
            }
        }

        /// <summary>
        /// Example: an AtMost width of 400 with 16 padding on each side gives 368; with
        /// FixedItemDimension 300, every child is measured at exactly 300 wide and at whatever
        /// height it wants. The panel's height is the children's total plus vertical padding,
        /// limited by the height spec.
        /// </summary>
        private void MeasureVertical(int widthMeasureSpec, int heightMeasureSpec)
        {
            int parentMeasuredWidth = MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified
                ? 0
                : MeasureSpec.GetSize(widthMeasureSpec);

            int maximumWidth = parentMeasuredWidth - PaddingLeft - PaddingRight;

            if (FixedItemDimension != null)
            {
                maximumWidth = Math.Min(maximumWidth, FixedItemDimension.Value);
            }

            if (_maxDimension != null)
            {
                maximumWidth = Math.Min(maximumWidth, _maxDimension.Value);
            }

            // forcing all children to measure with the same fixed width
            int childWidthMeasureSpec = MeasureSpec.MakeMeasureSpec(maximumWidth, MeasureSpecMode.Exactly);
            int childHeightMeasureSpec = MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            // retrieving the maximum sum of the children height including spacing 
            int childrenHeight = MeasureControls(
                childWidthMeasureSpec, childHeightMeasureSpec, view => view.MeasuredHeight);
            childrenHeight += PaddingTop + PaddingBottom;

            int measuredHeight = CalculateOwnDimension(heightMeasureSpec, childrenHeight);

            // Under AtMost the panel shrinks to the capped child width plus padding, 300 + 32 =
            // 332 in the example; under Exactly it keeps the parent's width.
            if (MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.AtMost)
            {
                parentMeasuredWidth = maximumWidth + PaddingLeft + PaddingRight;
            }

            SetMeasuredDimension(parentMeasuredWidth, measuredHeight);
        }

        private void MeasureHorizontal(int widthMeasureSpec, int heightMeasureSpec)
        {
            int parentMeasuredHeight = MeasureSpec.GetMode(heightMeasureSpec) == MeasureSpecMode.Unspecified
                ? 0
                : MeasureSpec.GetSize(heightMeasureSpec);

            // An unbounded parent height leaves the available height open unless a maximum applies.
            bool heightUnbounded = MeasureSpec.GetMode(heightMeasureSpec) == MeasureSpecMode.Unspecified;
            // Starting from int.MaxValue lets the caps below choose the height; if none applies,
            // the value stays int.MaxValue and the children are measured unconstrained.
            int maximumHeight = heightUnbounded ? int.MaxValue : parentMeasuredHeight - PaddingTop - PaddingBottom;

            if (FixedItemDimension != null)
            {
                maximumHeight = Math.Min(maximumHeight, FixedItemDimension.Value);
            }

            if (_maxDimension != null)
            {
                maximumHeight = Math.Min(maximumHeight, _maxDimension.Value);
            }

            // forcing all children to measure with the same fixed height when one is known
            int childWidthMeasureSpec = MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            int childHeightMeasureSpec = maximumHeight == int.MaxValue
                ? MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified)
                : MeasureSpec.MakeMeasureSpec(maximumHeight, MeasureSpecMode.Exactly);
            // retrieving the maximum sum of the children width including spacing 
            int childrenWidth = MeasureControls(
                childWidthMeasureSpec, childHeightMeasureSpec, view => view.MeasuredWidth);
            childrenWidth += PaddingLeft + PaddingRight;

            int measuredWidth = CalculateOwnDimension(widthMeasureSpec, childrenWidth);

            if (MeasureSpec.GetMode(heightMeasureSpec) == MeasureSpecMode.AtMost)
            {
                parentMeasuredHeight = maximumHeight + PaddingTop + PaddingBottom;
            }

            // With an unbounded height spec the panel's height is the tallest non-Gone child plus
            // vertical padding, so it wraps its children instead of reporting zero.
            if (heightUnbounded)
            {
                int tallestChild = 0;
                for (int i = 0; i < ChildCount; i++)
                {
                    View view = GetChildAt(i);
                    if (view.Visibility != ViewStates.Gone)
                    {
                        tallestChild = Math.Max(tallestChild, view.MeasuredHeight);
                    }
                }
                parentMeasuredHeight = tallestChild + PaddingTop + PaddingBottom;
            }

            SetMeasuredDimension(measuredWidth, parentMeasuredHeight);
        }

        /// <summary>
        /// Measures every non-Gone child with the given specs and sums the chosen dimension, adding
        /// the spacing only between children that measured above zero. Example with 8 px spacing
        /// and sizes 40, 0 and 60: the total starts at 40, the 0 is skipped, and the result is 40 +
        /// 8 + 60 = 108. Zero-size children are still measured, so their measured sizes stay
        /// current.
        /// </summary>
        private int MeasureControls(
            int childWidthMeasureSpec, int childHeightMeasureSpec, Func<View, int> getMeasuredDimensionFunc)
        {
            int spacing = Context.ConvertPointsToPixels(ItemSpacing);
            int dimensions = 0;

            for (int i = 0; i < ChildCount; i++)
            {
                View view = GetChildAt(i);
                if (view.Visibility == ViewStates.Gone)
                {
                    continue;
                }

                view.Measure(childWidthMeasureSpec, childHeightMeasureSpec);
                int viewMeasuredDimension = getMeasuredDimensionFunc(view);

                if (viewMeasuredDimension <= 0)
                {
                    continue;
                }

                if (dimensions == 0)
                {
                    dimensions = viewMeasuredDimension;
                }
                else
                {
                    dimensions += spacing + viewMeasuredDimension;
                }
            }

            return dimensions;
        }

        /// <summary>
        /// Applies the parent's spec to the content size: AtMost caps it, Exactly replaces it, and
        /// Unspecified returns it unchanged. Example: content of 500 under AtMost 400 gives 400.
        /// </summary>
        private int CalculateOwnDimension(int measureSpec, int contentDimension)
        {
            switch (MeasureSpec.GetMode(measureSpec))
            {
                case MeasureSpecMode.AtMost:
                    return Math.Min(contentDimension, MeasureSpec.GetSize(measureSpec));
                case MeasureSpecMode.Exactly:
                    return MeasureSpec.GetSize(measureSpec);
                default:
                    return contentDimension;
            }
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            switch (Orientation)
            {
                case LayoutOrientation.Vertical:
                    LayoutControls(view => view.MeasuredHeight, (view, childTop) =>
                    {
                        // Centers across the panel's full width without regard to padding: a width
                        // of 400 and a 300-wide child give a left edge of 50.
                        int childLeft = (right - left - view.MeasuredWidth) / 2;
                        view.Layout(childLeft, childTop, childLeft + view.MeasuredWidth, childTop + view.MeasuredHeight);
                    });
                    break;
                case LayoutOrientation.Horizontal:
                    LayoutControls(view => view.MeasuredWidth, (view, childLeft) =>
                    {
                        // The same centering, applied vertically across the panel's full height.
                        int childTop = (bottom - top - view.MeasuredHeight) / 2;
                        view.Layout(childLeft, childTop, childLeft + view.MeasuredWidth, childTop + view.MeasuredHeight);
                    });
                    break;
            }
        }

        /// <summary>
        /// Walks the children in the same order and with the same skip rules as MeasureControls. A
        /// child measuring zero or less on the main axis is not laid out in this pass and keeps
        /// whatever bounds it had.
        /// </summary>
        private void LayoutControls(Func<View, int> getMeasuredDimensionFunc, Action<View, int> layoutAction)
        {
            var spacing = Context.ConvertPointsToPixels(ItemSpacing);
            var initialOffset = Orientation == LayoutOrientation.Vertical ? PaddingTop : PaddingLeft;
            int offset = initialOffset;

            for (int i = 0; i < ChildCount; i++)
            {
                View view = GetChildAt(i);
                if (view.Visibility == ViewStates.Gone)
                {
                    continue;
                }

                int viewMeasuredDimension = getMeasuredDimensionFunc(view);

                if (viewMeasuredDimension > 0)
                {
                    // Add margin to offset for all but the first item
                    if (offset > initialOffset)
                    {
                        // The offset only moves past its starting padding once a positive-size
                        // child has been placed, which matches the spacing rule in
                        // MeasureControls.
                        offset += spacing;
                    }

                    layoutAction(view, offset);
                    offset += viewMeasuredDimension;
                }
            }
        }

        /// <summary>
        /// Replaces all children with the given views, giving each wrap-content layout params.
        /// AddViewInLayout is told not to request a layout for each child, and the single
        /// RequestLayout afterwards triggers one new measure and layout pass.
        /// </summary>
        public void SetViews(IEnumerable<View> views)
        {
            RemoveAllViews();

            foreach (View view in views)
            {
                AddViewInLayout(view, -1, new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent), true);
            }

            RequestLayout();
        }

        #endregion
    }
}
