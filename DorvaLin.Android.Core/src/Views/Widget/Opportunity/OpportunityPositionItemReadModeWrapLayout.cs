/*
 * Lays out the read-only fields of one opportunity position item, whose child at index 1 is the
 * discount text. The base wrap layout asks this class for child widths, heights, gravity and the
 * overall height. Blank fields get zero height. In the four-column class the discount keeps a
 * fixed width, measured once from a sample string, and the other three columns share what is left.
 * A one-column item without a discount loses one row of height.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Opportunity;

namespace DorvaLin.Android.Core.Views.Widget.Opportunity
{
	[Register("dorvaLin.android.core.views.widget.opportunity.OpportunityPositionItemReadModeWrapLayout")]
	public class OpportunityPositionItemReadModeWrapLayout : OpportunityPositionItemWrapLayout
	{
		private const int DISCOUNT_INDEX = 1;

		/// <summary>
		/// Cached pixel width of the discount sample, shared by every instance of this layout; 0
		/// means not yet measured, so the first GetDiscountWidth call measures it with that
		/// instance's discount paint.
		/// </summary>
		private static int _discountWidth;

		private bool HasDiscount => !string.IsNullOrWhiteSpace(((TextView)GetChildAt(DISCOUNT_INDEX)).Text);

		public OpportunityPositionItemReadModeWrapLayout(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			Spacing = Context.ConvertPointsToPixels((int)Dimensions.ProductSpacing);
		}

		private int GetDiscountWidth()
		{
			if (_discountWidth == 0)
			{
				_discountWidth = (int)((TextView)GetChildAt(DISCOUNT_INDEX)).Paint.MeasureText($"100,00 %");
			}

			return _discountWidth;
		}

		protected override int CalculateChildHeight(View child)
		{
			// skip empty fields
			if (string.IsNullOrWhiteSpace(((TextView)child).Text))
			{
				// Zero height lets the base layout collapse the space of blank fields.
				return 0;
			}

			return child.MeasuredHeight;
		}

		protected override int CalculateChildWidth(View child)
		{
			return GetChildWidth(MeasuredWidthProposal, WrapClass, child);
		}

		protected override int GetMaxChildWidth()
		{
			var maxChildWidth = 0;

			for (var i = 0; i < ChildCount; i++)
			{
				var tv = (TextView)GetChildAt(i);
				// Uses the drawn width of the text from the paint rather than the view's measured
				// width, so the result follows content, not the current layout.
				int childWidth = (int)tv.Paint.MeasureText(tv.Text);
				if (maxChildWidth < childWidth)
					maxChildWidth = childWidth;
			}

			return maxChildWidth;
		}

		/// <summary>
		/// Returns the fixed discount width or the default child width
		/// </summary>
		private int GetChildWidth(int maxWidth, OpportunityPositionWrapClass wrapClass, View child)
		{
			if (NeedsToBeDiscountWidth(wrapClass, child))
				return GetDiscountWidth();

			return CalculateDefaultChildWidth(maxWidth, wrapClass);
		}

		private bool NeedsToBeDiscountWidth(OpportunityPositionWrapClass wrapClass, View child)
		{
			// discount should be neither stretched nor compressed
			return wrapClass == OpportunityPositionWrapClass.FourColumns && IndexOfChild(child) == DISCOUNT_INDEX;
		}

		protected override int CalcualteWholeLayoutHeight()
		{
			// With one column a blank discount would still count as a row; taking one row away
			// before the base sums heights removes that gap.
			if (!HasDiscount && WrapClass == OpportunityPositionWrapClass.OneColumn)
			{
				Rows--;
			}
			return base.CalcualteWholeLayoutHeight();
		}

		protected override int CalculateDefaultChildWidth(int width, OpportunityPositionWrapClass wrapClass)
		{
			// Subtracts the gaps between columns, using wrapClass's integer value as the column
			// count; e.g. value 2, width 500, spacing 10 gives (500 - 10) / 2 = 245 per child.
			int deductedWidth = width - Spacing * ((int)wrapClass - 1);

			if (wrapClass == OpportunityPositionWrapClass.FourColumns)
			{
				// The fixed discount width is taken out first and the remainder is split over the
				// other three columns.
				return (deductedWidth - GetDiscountWidth()) / 3;
			}
			return deductedWidth / (int)wrapClass;
		}

		protected override void SetChildGravity(int column, int row, View child)
		{
			((TextView)child).Gravity =
				GetChildGravity(column, row);
		}

		private static GravityFlags GetChildGravity(int column, int row)
		{
			// Only column 0 aligns left, and not on row 3; every other cell aligns right.
			return column == 0 && row != 3 ? GravityFlags.Left : GravityFlags.Right;
		}
	}
}
