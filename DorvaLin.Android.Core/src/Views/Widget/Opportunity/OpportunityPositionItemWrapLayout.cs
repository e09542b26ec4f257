using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Cirrious.MvvmCross.Binding.Attributes;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Widget.Opportunity;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Opportunity
{
    public abstract class OpportunityPositionItemWrapLayout : ViewGroup
    {
        #region Fields

        protected int Spacing;
        protected int MeasuredWidthProposal;
        protected OpportunityPositionWrapClass WrapClass;
        int _measuredHeight;
        protected int Rows;
        bool _layoutRequested;

        #endregion

        #region Abstract methods

        protected abstract int GetMaxChildWidth();

        protected abstract int CalculateDefaultChildWidth(int width, OpportunityPositionWrapClass wrapClass);

        protected abstract int CalculateChildHeight(View child);

        protected abstract int CalculateChildWidth(View child);

        protected abstract void SetChildGravity(int column, int row, View child);

        #endregion

        #region Constructors

        protected OpportunityPositionItemWrapLayout(Context context, IAttributeSet attrs)
              : base(context, attrs)
        {
          
        }

        public override void RequestLayout()
        {
            // children may have been added, removed or resized, so the cached measure no longer holds
            MeasuredWidthProposal = 0;
            _layoutRequested = true;
            base.RequestLayout();
        }

        #endregion

        #region Measuring

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The way we measure this OpportunityPositionItemWrapLayout depends on the MeasureSpec passed in:
            // MeasureSpecMode.Unspecified: No width is given, so the layout is measured as empty
            // MeasureSpecMode.AtMost: The parent (probably) set a maximum size for us in the MeasureSpec size
            // MeasureSpecMode.Exactly: The parent has told this OpportunityPositionItemWrapLayout how wide it wants this OpportunityPositionItemWrapLayout to be
            if (MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified)
            {
                    SetMeasuredDimension(0, 0);
                    return;
            }
            
            // first we calculate our "full width" and eliminate padding
            var width = MeasureSpec.GetSize(widthMeasureSpec) - PaddingLeft - PaddingRight;
            
            if (width <= 0)
            {
                SetMeasuredDimension(0, 0);
                return;
            }
            
            // onMeasure is the slowest method of a listview and we might be called multiple times with the same value to determine the height. Avoid unnecessary calculations here
            if (width == MeasuredWidthProposal)
            {
                SetMeasuredDimension(MeasuredWidthProposal, _measuredHeight);
                return;
            }
            
            MeasuredWidthProposal = width;

            // determine wrap class based on width of parent
            WrapClass = GetWrapClass(MeasuredWidthProposal);
            // A partial last row counts as a full row; with 7 children and a wrap class cast to 3,
            // Rows is 3 and the seventh child gets the first cell of the last row.
            Rows = (ChildCount + (int)WrapClass - 1) / (int)WrapClass;

            // measure each child again with the correct width
            for (int i = 0; i < ChildCount; i++)
            {
                View currentChild = GetChildAt(i);
                if (currentChild.Visibility != ViewStates.Gone)
                {
                    var childWidth = CalculateChildWidth(currentChild);
                    currentChild.Measure(MeasureSpec.MakeMeasureSpec(childWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                }
            }
            // The cached height is reused by the early return above whenever the same width comes
            // back, so it must be stored together with MeasuredWidthProposal.
            _measuredHeight = CalcualteWholeLayoutHeight();
            SetMeasuredDimension(MeasuredWidthProposal, _measuredHeight);
        }

        protected virtual int CalcualteWholeLayoutHeight()
        {
            // Every row is assumed to be as tall as the first child, and top padding is not added;
            // an empty layout has no rows and takes only its bottom padding.
            return ChildCount == 0 ? PaddingBottom : GetChildAt(0).MeasuredHeight * Rows + PaddingBottom;
        }

        OpportunityPositionWrapClass GetWrapClass(int width)
        {
            var maxChildWidth = GetMaxChildWidth();
            // WrapClasses is searched in order and the first class whose default child width still
            // fits the widest child wins, so the order of that list decides which column count is
            // preferred.
            var matchingWrapClass =
                OpportunityPositionWrapConstant.WrapClasses.FirstOrDefault(
                    wrapClass => (CalculateDefaultChildWidth(width, wrapClass) >= maxChildWidth));
            // FirstOrDefault yields the default enum value when nothing matches, and that value is
            // treated here as "no match".
            if(matchingWrapClass != default(OpportunityPositionWrapClass))
            {
                return matchingWrapClass;
            }
            // When no class fits, the layout falls back to a single column.
            return OpportunityPositionWrapClass.OneColumn;
        }
        #endregion

        #region Layout

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            // Children are placed when this view's bounds change or a new layout was requested.
            if (!changed && !_layoutRequested)
                return;
            _layoutRequested = false;

            int y = PaddingTop;

            for (int row = 0; row < Rows; row++)
            {
                var x = PaddingLeft;
                var maxHeight = 0;
                for (int column = 0; column < (int)WrapClass; column++)
                {
                    // Children are taken in row-major order: with (int)WrapClass equal to 3, row 1
                    // column 2 is child 5.
                    int childIndex = row * (int)WrapClass + column;
                    if (childIndex >= ChildCount)
                        break;
                    var child = GetChildAt(childIndex);

                    var childWidth = CalculateChildWidth(child);
                    var childHeight = CalculateChildHeight(child);

                    child.Layout(x, y, x + childWidth, y + childHeight);
                    // Gravity is applied after Layout so the override sees the child's final
                    // bounds and its grid cell.
                    SetChildGravity(column, row, child);
                    if (childHeight > maxHeight)
                    {
                        maxHeight = childHeight;
                    }

                    x += childWidth + Spacing;
                }

                // Each row advances by its tallest child, while the measured height assumes every
                // row matches the first child, so uneven heights can overflow the measured size.
                y += maxHeight;
            }
        }

        #endregion
    }
}
