/*
 * Lays out the editable value fields of a position in edit mode as a wrap grid. Every column has
 * the same width, derived from the proposed width and the wrap class, with an edit-mode spacing
 * between columns. The widest desired width among the children is reported as the maximum child
 * width. Each child is left-aligned. After inflation, each field is chained to the next one, so
 * that the keyboard's Next action moves through them in order. Every child must be an
 * OpportunityPositionItemEditableField.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Opportunity;
using AndroidRuntime = global::Android.Runtime;
using AndroidViews = global::Android.Views;

namespace DorvaLin.Android.Core.Views.Widget.Opportunity
{
    [AndroidRuntime.Register("dorvaLin.android.core.views.widget.opportunity.OpportunityPositionItemEditModeWrapLayout")]
    public class OpportunityPositionItemEditModeWrapLayout : OpportunityPositionItemWrapLayout
	{
	    public OpportunityPositionItemEditModeWrapLayout(Context context, IAttributeSet attrs) : base(context, attrs)
	    {
	        // The edit-mode spacing dimension is given in points and converted to pixels once, in
	        // the constructor.
	        Spacing = ContextExtensions.ConvertPointsToPixels(Context, (int) Dimensions.ProductSpacingInEditMode);
	    }

	    protected override int CalculateChildHeight(View child)
		{
			return child.MeasuredHeight;
		}

		protected override int CalculateChildWidth(View child)
		{
			// The child itself is not used; every column gets the same default width for the
			// proposed width and wrap class.
			return GetChildWidth(MeasuredWidthProposal, WrapClass, child);
		}

		protected override int GetMaxChildWidth()
		{
			var maxWidth = 0;
			for (var childIndex = 0; childIndex < ChildCount; childIndex++)
			{
				// This cast fails for any child that is not an editable field. The result is the
				// largest desired width, or 0 when there are no children.
				var child = (OpportunityPositionItemEditableField)GetChildAt(childIndex);
				var childDesiredWidth = child.GetDesiredWidth();
                maxWidth = Math.Max(maxWidth, childDesiredWidth);
			}

			return maxWidth;
		}

		private int GetChildWidth(int maxWidth, OpportunityPositionWrapClass wrapClass, View child)
		{
			return CalculateDefaultChildWidth(maxWidth, wrapClass);
		}

		protected override int CalculateDefaultChildWidth(int width, OpportunityPositionWrapClass wrapClass)
		{
			// The wrap class value is the number of columns, and the spacing is subtracted once
			// for each gap between columns. For example, a width of 1000, spacing 20 and 3 columns
			// give (1000 - 40) / 3 = 320. Integer division drops the remainder.
			return (width - Spacing * ((int)wrapClass - 1)) / (int)wrapClass;
		}

		/// <summary>
		/// Column and row are ignored; every child is aligned left.
		/// </summary>
		protected override void SetChildGravity(int column, int row, View child)
		{
			((OpportunityPositionItemEditableField)child).SetGravity(GravityFlags.Left);
		}


	    protected override void OnFinishInflate()
	    {
	        base.OnFinishInflate();

	        SetNextFocusableView();
	    }

	    private void SetNextFocusableView()
	    {
	        // The loop stops one short of the end, so each child points to its successor and the
	        // last child keeps whatever NextFocusableView it already had.
	        for (var index = 0; index < this.ChildCount - 1; ++index)
	        {
                ((OpportunityPositionItemEditableField)GetChildAt(index)).NextFocusableView = (OpportunityPositionItemEditableField)GetChildAt(index + 1);
	        }
	    }
	}
}
