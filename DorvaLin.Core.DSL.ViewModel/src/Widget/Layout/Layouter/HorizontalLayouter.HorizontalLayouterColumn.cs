/*
 * Holds a child view together with its column definition, and caches the row index and rect that
 * HorizontalLayouter's Measure calculates for it. Reset clears that cached state so a reused
 * column is recalculated.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.View;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter
{
	partial class HorizontalLayouter
	{
		private class HorizontalLayouterColumn
		{
			public ICrossView View { get; }

			public ILayoutColumnDefinition Definition { get; }

			public int RowIndex { get; set; }

			public CrossRect Rect { get; set; }

			public HorizontalLayouterColumn(ICrossView view, ILayoutColumnDefinition definition)
			{
				View = view;
				Definition = definition;
			}

			public void Reset()
			{
				RowIndex = 0;
				Rect = default(CrossRect);
			}
		}
	}
}
