/*
 * Places each visible child as a column. Columns wrap into rows based on their definitions'
 * minimum widths, and each row's width is divided among its columns by ratio. Measure does all of
 * the work: it builds or reuses the column objects, assigns rows, distributes widths, measures
 * each child and stores the resulting rects. Layout only applies those stored rects, so it depends
 * on a preceding Measure. Maximum widths are applied only when everything fits on one row, and
 * every column in a row is stretched to the row's tallest height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter
{
	public partial class HorizontalLayouter : LayouterBase
	{
		/// <summary>
		/// Number of rows CalculateRows produced; it is 0 only when there are no columns.
		/// </summary>
		private int _rowCount;

		public override CrossSize Measure(CrossSizeSpec sizeSpec, CrossSize visibleSize)
		{
			if (sizeSpec.WidthSpec.Unspecified)
			{
				return CrossSize.Empty;
			}

			var width = sizeSpec.WidthSpec.Dimension;
			CalculateLayout(width);

			if (!_columns.Any()) { return CrossSize.Empty; }

			// Rects are absolute and already include the top padding, so only the bottom padding
			// is added.
			var maxBottom = _columns.Max(column => column.Rect.Bottom);
			return maxBottom == 0
				? CrossSize.Empty
				: new CrossSize(width, maxBottom + BottomPadding);
		}

		private void CalculateLayout(double totalWidth)
		{
			InitializeColumns();
			CalculateRows(totalWidth);

			switch (_rowCount)
			{
				case 0:
					return;

				case 1:
					CalculateLayoutForSingleRow(totalWidth);
					break;

				default:
					CalculateLayoutForMultipleRows(totalWidth);
					break;
			}
		}

		private void InitializeColumns()
		{
			var visibleChildren = GetVisibleChildList();
			if (_columns.Count != visibleChildren.Count)
			{
				RecreateColumns(visibleChildren);
			}
			else
			{
				for (var index = 0; index < visibleChildren.Count; index++)
				{
					var child = visibleChildren[index];
					// Column objects are reused only when the same views appear in the same order.
					// A reused column keeps its definition, so definitions are re-read only on
					// rebuild.
					if (child != _columns[index].View)
					{
						RecreateColumns(visibleChildren);
						return;
					}
					else
					{
						_columns[index].Reset();
					}
				}
			}
		}

		private void RecreateColumns(IReadOnlyList<ICrossView> children)
		{
			_columns.Clear();
			foreach (var child in children)
			{
				// Children without a layout column view model get a freshly constructed
				// definition.
				if (TryGetChildWidgetViewModel(child, out LayoutColumnViewModel vm) && vm.BaseDefinition is ILayoutColumnDefinition definition)
				{
					_columns.Add(new HorizontalLayouterColumn(child, definition));
				}
				else
				{
					_columns.Add(new HorizontalLayouterColumn(child, new LayoutColumnDefinition()));
				}
			}
		}

		private void CalculateRows(double totalWidth)
		{
			_rowCount = 0;

			var rowIndex = 0;
			var newRow = true;
			var currentLeft = LeftPadding;

			// Local helpers that share the row cursor state below.
			void WrapToNewRow() { rowIndex++; newRow = true; currentLeft = LeftPadding; }
			void AdvanceCurrentRow(int columnMinWidth) { newRow = false; currentLeft += (columnMinWidth + Spacing); }

			foreach (var column in _columns)
			{
				var columnMinWidth = column.Definition.MinWidth;

				if (LeftPadding + columnMinWidth + RightPadding > totalWidth) // The minWidth doesn't fit even if placed at the start of the row.
				{
					if (newRow) { column.RowIndex = rowIndex; WrapToNewRow(); } // Already on a new row; place and wrap.
					else { rowIndex++; column.RowIndex = rowIndex; WrapToNewRow(); } // Not on a new row, wrap to new row and place.
				}
				else if (currentLeft + columnMinWidth + RightPadding > totalWidth) // The minWidth doesn't fit in the remaining horizontal space.
				{
					WrapToNewRow();
					column.RowIndex = rowIndex;
					AdvanceCurrentRow(columnMinWidth); // Place and advance to end of the column.
				}
				else // All is well, place the column on the current row and advance to the end.
				{
					column.RowIndex = rowIndex;
					AdvanceCurrentRow(columnMinWidth);
				}
			}

			// If the last step wrapped, `rowIndex` already points past the final row. For example,
			// three columns with minimum 400 in a 1000 width with padding 10 and spacing 20 fit
			// two per row, so the third wraps and the count is 2.
			_rowCount = newRow ? rowIndex : rowIndex + 1;
		}

		private void CalculateLayoutForSingleRow(double totalWidth)
		{
			// Only a single row takes maximum widths into account.
			CalculateLayoutForRow(_columns, totalWidth, TopPadding, considerMaxWidths: true);
		}

		// Measure and layout multiple rows of columns.
		private void CalculateLayoutForMultipleRows(double totalWidth)
		{
			var top = TopPadding;

			for (var rowIndex = 0; rowIndex < _rowCount; rowIndex++)
			{
				var columnsInRow = _columns.Where(column => column.RowIndex == rowIndex).ToList();
				var height = CalculateLayoutForRow(columnsInRow, totalWidth, top, considerMaxWidths: false);
				// Each row starts below the tallest column of the previous row plus the spacing.
				top += height + Spacing;
			}
		}

		private double CalculateLayoutForRow(IReadOnlyList<HorizontalLayouterColumn> columnsInRow, double totalWidth, double top, bool considerMaxWidths)
		{
			//
			// Step 1 - Prepare layout items and basic calculations.
			//
			var totalItems = new HorizontalLayouterLayoutItem[columnsInRow.Count];
			for (var index = 0; index < columnsInRow.Count; index++)
			{
				totalItems[index].Min = columnsInRow[index].Definition.MinWidth;
				// A maximum below the minimum is raised to the minimum.
				totalItems[index].Max = considerMaxWidths && columnsInRow[index].Definition.MaxWidth.HasValue
					? Math.Max(columnsInRow[index].Definition.MaxWidth.Value, columnsInRow[index].Definition.MinWidth)
					: (double?)null;
				totalItems[index].Ratio = columnsInRow[index].Definition.Ratio;
				totalItems[index].CanGrow = true;
			}

			var availableWidthForColumns = totalWidth - TotalHorizontalPadding;
			if (columnsInRow.Count > 1)
			{
				availableWidthForColumns -= (columnsInRow.Count - 1) * Spacing;
			}

			// These are ratio sums, not widths. With a zero total the row is skipped, and its
			// columns keep the default rect from Reset.
			var totalCalculatedWidth = totalItems.Sum(item => item.Ratio);
			if (totalCalculatedWidth == 0) { return 0; }

			//
			// Step 2 - First pass.
			//
			var widthLeftForColumns = availableWidthForColumns; // Whatever is left after the first pass.
			var widthUseableForColumns = totalCalculatedWidth; // The total ratio of widths left to assign.
			for (var index = 0; index < totalItems.Length; index++)
			{
				// Columns whose ratio share falls below their minimum are fixed at that minimum,
				// capped to the whole row width, and removed from the later ratio shares. For
				// example, with 900 available and ratios 1 and 2, where the first column has a
				// minimum of 400, its share of 300 becomes 400. That leaves 500 and ratio 2 for
				// the second column.
				var columnWidth = availableWidthForColumns * totalItems[index].Ratio / totalCalculatedWidth;
				if (columnWidth < totalItems[index].Min) // Is the calculated width less than required minimum?
				{
					columnWidth = Math.Min(totalItems[index].Min, availableWidthForColumns);
					totalItems[index].Width = columnWidth;
					widthLeftForColumns -= columnWidth;
					widthUseableForColumns -= totalItems[index].Ratio;
				}
			}

			//
			// Step 3 - First pass postprocess.
			//
			if (considerMaxWidths && widthUseableForColumns > 0)
			{
				availableWidthForColumns = widthLeftForColumns;
				totalCalculatedWidth = widthUseableForColumns;
				for (var index = 0; index < totalItems.Length; index++)
				{
					if (!totalItems[index].Width.HasValue)
					{
						var columnWidth = availableWidthForColumns * totalItems[index].Ratio / totalCalculatedWidth;
						// Columns that reach their maximum are fixed there and marked as unable to
						// grow.
						if (totalItems[index].Max.HasValue && columnWidth >= totalItems[index].Max.Value)
						{
							columnWidth = totalItems[index].Max.Value;
							totalItems[index].Width = columnWidth;
							totalItems[index].CanGrow = false;
							widthLeftForColumns -= columnWidth;
							widthUseableForColumns -= totalItems[index].Ratio;
						}
					}
				}
			}

			//
			// Step 4 - Second pass.
			//
			if (widthUseableForColumns > 0)
			{
				availableWidthForColumns = widthLeftForColumns;
				totalCalculatedWidth = widthUseableForColumns;
				for (var index = 0; index < totalItems.Length; index++)
				{
					if (!totalItems[index].Width.HasValue)
					{
						// The remaining width is shared by ratio among the columns that have no
						// width yet.
						var columnWidth = availableWidthForColumns * totalItems[index].Ratio / totalCalculatedWidth;
						if (considerMaxWidths && totalItems[index].Max.HasValue)
						{
							columnWidth = Math.Min(columnWidth, totalItems[index].Max.Value);
						}

						totalItems[index].Width = columnWidth;
						widthLeftForColumns -= columnWidth;
					}
				}
			}

			//
			// Step 5 - Second pass postprocess.
			//
			if (widthLeftForColumns > 0)
			{
				availableWidthForColumns = widthLeftForColumns;
				// Width freed by maximum caps is shared once among the growable columns, capped
				// again by maximum. Any remainder after this single pass stays unused.
				totalCalculatedWidth = totalItems.Where(item => item.CanGrow).Sum(item => item.Ratio);
				if (totalCalculatedWidth > 0)
				{
					for (var index = 0; index < totalItems.Length; index++)
					{
						if (totalItems[index].CanGrow && totalItems[index].Width.HasValue)
						{
							var columnWidth = availableWidthForColumns * totalItems[index].Ratio / totalCalculatedWidth;
							if (columnWidth <= 0) { continue; }

							var newColumnWidth = totalItems[index].Width.Value + columnWidth;
							if (considerMaxWidths && totalItems[index].Max.HasValue)
							{
								newColumnWidth = Math.Min(newColumnWidth, totalItems[index].Max.Value);
							}

							totalItems[index].Width = newColumnWidth;
						}
					}
				}
			}

			//
			// Step 6 - Calculate rects for each column and measure.
			//
			return CalculateLayoutForColumnsInRow(columnsInRow, totalItems.Select(item => item.Width.GetValueOrDefault()), top);
		}

		/// <summary>
		/// Pairs the widths with the columns in order, measures each view at its exact width,
		/// stores the rect and returns the row height.
		/// </summary>
		private double CalculateLayoutForColumnsInRow(IReadOnlyCollection<HorizontalLayouterColumn> columnsInRow, IEnumerable<double> columnWidths, double currentTop)
		{
			var currentLeft = LeftPadding;
			var maxHeight = 0.0;

			using (var enumerator = columnWidths.GetEnumerator())
			{
				foreach (var column in columnsInRow)
				{
					enumerator.MoveNext();
					var columnWidth = enumerator.Current;

					var childWidthSpec = CrossDimensionSpec.CreateExact(columnWidth);
					var childHeightSpec = CrossDimensionSpec.CreateUnspecified();

					var rect = column.View.Measure(new CrossSizeSpec(childWidthSpec, childHeightSpec));

					column.Rect = new CrossRect(new CrossPoint(currentLeft, currentTop), new CrossSize(columnWidth, rect.Height));

					maxHeight = Math.Max(maxHeight, rect.Height);
					currentLeft += columnWidth + Spacing;
				}
			}

			// Make all columns the same height
			foreach (var column in columnsInRow)
			{
				if (column.Rect.Height < maxHeight)
				{
					// Shorter columns are stretched to the row's tallest measured height.
					column.Rect = new CrossRect(column.Rect.Origin, new CrossSize(column.Rect.Width, maxHeight));
				}
			}

			return maxHeight;
		}

		public override void Layout(CrossRect rect)
		{
			// The given rect is not used; positions come from the previous Measure.
			foreach (var column in _columns)
			{
				column.View.Layout(column.Rect);
			}
		}

		public override void OnUnload()
		{
			// Clearing the columns forces the next Measure to rebuild them and re-read their
			// definitions.
			_columns.Clear();
			base.OnUnload();
		}

		/// <summary>
		/// One entry per visible child, in child order.
		/// </summary>
		private readonly List<HorizontalLayouterColumn> _columns = new List<HorizontalLayouterColumn>();
	}
}
