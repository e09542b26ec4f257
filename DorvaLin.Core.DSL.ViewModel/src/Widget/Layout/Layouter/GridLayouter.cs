/*
 * Arranges children in a grid of equal-width columns, filling each row left to right before
 * starting the next. Measure works out the column count, column width and each child's row and
 * column, and stores them in `_positions` and `_rowHeights`. Layout reads those arrays back, so
 * Measure must run before Layout for the current children and width. Hidden children get a grid
 * position but do not take up a column or add to a row's height.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter
{
	public class GridLayouter : LayouterBase
	{
		/// <summary>
		/// Smallest width a column may have; it is used to decide how many columns fit.
		/// </summary>
		public int MinimumColumnWidth { get; set; } = 400;

		/// <summary>
		/// When set, and when the available width is at least `MinimumColumnWidth`, every column is
		/// exactly `MinimumColumnWidth` wide instead of sharing the whole width.
		/// </summary>
		public bool FixedColumns { get; set; }

		private int _numColumns;
		private int _numRows;
		private double _columnSize;

		/// <summary>
		/// One entry per child, in child order, filled by DetermineRows.
		/// </summary>
		private GridPosition[] _positions = Array.Empty<GridPosition>();
		/// <summary>
		/// Height of the tallest visible child in each row, indexed by row and refilled on every
		/// Measure.
		/// </summary>
		private double[] _rowHeights = Array.Empty<double>();

		public GridLayouter()
		{
			StretchesNonFillerViews = true;
		}

		protected override void OnChildrenChanged()
		{
			base.OnChildrenChanged();

			// The array is only reallocated when the child count changes; DetermineRows overwrites
			// its entries on the next Measure.
			if (_positions.Length != Children.Length)
			{
				_positions = new GridPosition[Children.Length];
			}
		}

		public override CrossSize Measure(CrossSizeSpec sizeSpec, CrossSize visibleSize)
		{
			// With no usable width, no column count can be derived, so nothing is laid out.
			if (sizeSpec.WidthSpec.Unspecified || sizeSpec.WidthSpec.Dimension <= 0)
			{
				return CrossSize.Empty;
			}

			var totalWidth = Math.Max(0, sizeSpec.WidthSpec.Dimension - TotalHorizontalPadding);

			CalculateLayout(totalWidth);
			if (_numRows == 0) { return CrossSize.Empty; }

			var childSizeSpec = new CrossSizeSpec(
				CrossDimensionSpec.CreateExact(_columnSize),
				sizeSpec.HeightSpec
			);

			// The array is reused between measures, so old maxima must be cleared before the
			// running maximum below.
			Array.Clear(_rowHeights, 0, _rowHeights.Length);
			for (var f = 0; f < Children.Length; f++)
			{
				var child = Children[f];
				var row = _positions[f].Row;
				// Every child is measured at the exact column width, hidden ones included; only
				// visible children affect the row height.
				var childSize = child.Measure(childSizeSpec);
				if (child.IsVisible)
				{
					_rowHeights[row] = Math.Max(_rowHeights[row], childSize.Height);
				}
			}

			var totalHeight = _rowHeights.Sum();
			if (totalHeight > 0)
			{
				// Padding and row spacing are only added when there is visible content, so an
				// all-hidden grid measures as zero height.
				totalHeight += TotalVerticalPadding + CalculateTotalVerticalSpacing();
			}

			// The reported width is the full given width, not the padded width.
			return new CrossSize(sizeSpec.WidthSpec.Dimension, totalHeight);
		}

		public override void Layout(CrossRect rect)
		{
			for (var f = 0; f < Children.Length; f++)
			{
				var child = Children[f];

				// This guards against children added since the last Measure, which have no
				// position yet.
				if (f >= _positions.Length) { continue; }

				var position = _positions[f];
				var x = LeftPadding + (position.Column * (_columnSize + Spacing));
				// The vertical offset is the sum of all earlier row heights plus one spacing per
				// earlier row.
				var y = TopPadding + _rowHeights.Take(position.Row).Sum() + (position.Row * Spacing);
				// Hidden children keep their own height instead of the row height.
				var height = child.IsVisible && position.Row < _rowHeights.Length ? _rowHeights[position.Row] : child.Size.Height;

				child.Layout(new CrossRect(x, y, _columnSize, height));
			}
		}

		private void CalculateLayout(double availableWidth)
		{
			// The column count must be set before the column size, because CalculateColumnSize
			// divides by it.
			_numColumns = CalculateColumnCount(availableWidth);
			_columnSize = CalculateColumnSize(availableWidth);
			DetermineRows();

			if (_rowHeights.Length != _numRows)
			{
				_rowHeights = new double[_numRows];
			}
		}

		protected virtual int CalculateColumnCount(double availableWidth)
		{
			// Each column after the first needs one extra spacing, so spacing is added to both
			// sides. For example, with 1000 available, spacing 20 and minimum 400, (1020) / (420)
			// gives 2 columns after integer division.
			return Math.Max(1, (int)(availableWidth + Spacing) / (int)(MinimumColumnWidth + Spacing));
		}

		protected virtual double CalculateColumnSize(double availableWidth)
		{
			if (FixedColumns && availableWidth >= MinimumColumnWidth)
			{
				return MinimumColumnWidth;
			}
			else
			{
				// This splits the width after the gaps between columns. For example, (1000 - 20) /
				// 2 gives 490 per column.
				return ((availableWidth - ((_numColumns - 1) * Spacing)) / _numColumns);
			}
		}

		private void DetermineRows()
		{
			_numRows = 0;
			if (_numColumns == 0) { return; }

			if (Children.Length != _positions.Length)
			{
				_positions = new GridPosition[Children.Length];
			}

			if (_positions.Length == 0) { return; }

			var row = 0;
			var column = 0;
			// A visible child that would pass the last column wraps to column 0 of the next row. A
			// hidden child takes the current slot without advancing it. For example, with 3
			// columns and 4 visible children, child 3 lands on row 1, column 0.
			for (var index = 0; index < Children.Length; index++)
			{
				var isVisible = Children[index].IsVisible;
				if (isVisible && column >= _numColumns)
				{
					column = 0;
					row++;
				}

				// GridPosition is a struct, but indexing the array changes the stored element in
				// place.
				_positions[index].Row = row;
				_positions[index].Column = column;

				if (isVisible) { column++; }
			}

			// The last row counts even when it holds only hidden children, so any non-empty child
			// list gives at least one row.
			_numRows = row + 1;
		}

		private IEnumerable<int> GetChildIndicesInRow(int rowIndex)
		{
			if (Children.Length != _positions.Length) { return Enumerable.Empty<int>(); }
			return Children.Select((_, index) => index).Where(index => _positions[index].Row == rowIndex);
		}

		private double CalculateTotalVerticalSpacing()
		{
			if (_numRows <= 1) { return 0; }
			return (_numRows - 1) * Spacing;
		}

		public override void OnUnload()
		{
			_numColumns = 0;
			_numRows = 0;
			base.OnUnload();
		}

		/// <summary>
		/// A child's row and column in the grid.
		/// </summary>
		private struct GridPosition
		{
			public int Row { get; set; }
			public int Column { get; set; }
		}
	}
}
