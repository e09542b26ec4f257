/*
 * Scratch values for splitting one row's width: bounds, ratio share, assigned width and growth
 * flag.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter
{
	partial class HorizontalLayouter
	{
		private struct HorizontalLayouterLayoutItem
		{
			public double Min;

			public double? Max;

			public int Ratio;

			public double? Width;

			public bool CanGrow;
		}
	}
}
