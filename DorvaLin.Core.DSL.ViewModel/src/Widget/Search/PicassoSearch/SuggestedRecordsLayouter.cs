namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.PicassoSearch
{
	using Base.Resource;
	using Widget.Layout.Layouter;

	public class SuggestedRecordsLayouter : GridLayouter
	{
		private bool _forceSingleColumnMode;

		/// <summary>
		/// Gets or sets whether the layout in single column mode or not.
		/// Single column means the categories are below each other each filling the whole width
		/// and not in multiple columns.
		/// </summary>
		public bool ForceSingleColumnMode
		{
			get { return _forceSingleColumnMode; }
			set
			{
				// Always reapplies the spacing and padding, even when the value did not change.
				_forceSingleColumnMode = value;
				UpdateSpacingAndPadding();
			}
		}

		public SuggestedRecordsLayouter()
		{
			MinimumColumnWidth = 300;
			FixedColumns = false;
		}

		private void UpdateSpacingAndPadding()
		{
			// Negative padding and spacing take back the field group insets of the stacked blocks,
			// so in single column mode they line up with the page edges.
			if (ForceSingleColumnMode)
			{
				Padding = -Dimensions.FieldGroupPaddingLeft;
				Spacing = -Dimensions.FieldGroupPaddingTop;
			}
			else
			{
				Padding = 0;
				Spacing = Dimensions.FormStandardInsideSpace;
			}
		}

		protected override int CalculateColumnCount(double availableWidth)
		{
			if (!ForceSingleColumnMode)
			{
				return base.CalculateColumnCount(availableWidth);
			}

			// Allow exactly one column
			return 1;
		}

		protected override double CalculateColumnSize(double availableWidth)
		{
			if (!ForceSingleColumnMode)
			{
				return base.CalculateColumnSize(availableWidth);
			}

			// Allow the column to use the whole width
			return availableWidth;
		}
	}
}
