using System.Linq;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Document
{
    /// <summary>
    /// Lays visible action buttons out left to right in equal-width cells of fixed height, wrapping
    /// to a new line once the computed column count is reached.
    /// </summary>
    public sealed class DocumentActionsLayouter : LayouterBase
    {
        private const int _childHeight = 48;

        private double _childWidth;
        private int _columnCount;

        public override CrossSize Measure(CrossSizeSpec sizeSpec, CrossSize visibleSize)
        {
            if (Children == null || Children.Length == 0)
            {
                return CrossSize.Empty;
            }

            // Reset before the loop, so the widest visible child of this pass sets the cell width and
            // a stale value from an earlier measure is never kept.
            _childWidth = 0;

            // We use the size spec, that was given to determine the childWidth.
            // We recalculate it so the buttons will fit the predefined width given if a button is too large.
            foreach (var childWidget in Children.Where(child => child.IsVisible))
            {
                var actualChildSize = childWidget.Measure(new CrossSizeSpec(sizeSpec.WidthSpec, CrossDimensionSpec.CreateExact(_childHeight)));
                _childWidth = System.Math.Max(_childWidth, actualChildSize.Width);
            }

            var width = sizeSpec.WidthSpec.Dimension;
            // A cell wider than the parent is clamped to the parent width, so a single oversized
            // button still fits on one line.
            if (width < _childWidth)
            {
                _childWidth = width;
            }

            // We calculate the number of columns from the parent width and the remaining space.
            _columnCount = CalculateColumnCount(width);

            // With the column count, we can precalculate the height, because we know how many lines
            // and how much place we will need.
            var lineCount = System.Math.Ceiling((float)Children.Count(child => child.IsVisible) / _columnCount);
            // Example: 5 visible buttons in 2 columns give 3 lines, so with spacing 8 the height
            // is 3*48 + 2*8 = 160.
            var height = lineCount * _childHeight;
            var spacing = (lineCount - 1) * Spacing;

            // We return the new size - the width will typically stay the same, since
            // it corresponds to the parent, but the height will have to be adjusted.
            var totalHeight = System.Math.Max(0, height + spacing);

            return new CrossSize(width, totalHeight);
        }

        /// <summary>
        /// Calculates the column count from the given parent width.
        /// </summary>
        /// <param name="parentWidth">The parent width.</param>
        private int CalculateColumnCount(double parentWidth)
        {
            // At least one column is always returned, even when the parent is narrower than one
            // cell; the first cell takes no spacing, every further cell takes cell width plus
            // spacing.
            int columnCount = 1;

            if (parentWidth >= _childWidth)
            {
                parentWidth -= _childWidth;
            }

            // Example: parent 300, cell 90, spacing 10 leaves 210 after the first cell, which fits
            // two more, so 3 columns.
            while (parentWidth >= _childWidth + Spacing)
            {
                columnCount++;

                parentWidth -= _childWidth + Spacing;
            }

            return columnCount;
        }

        public override void Layout(CrossRect rect)
        {
            var y = (double)0;
            var x = (double)0;
            var columnIndex = 0;

            // Only visible children get a cell, matching the visible count used for the height in
            // Measure; Layout relies on the width and column count stored by Measure.
            foreach (var childWidget in Children.Where(childWidget => childWidget.IsVisible))
            {
                childWidget.Layout(new CrossRect(x, y, _childWidth, _childHeight));

                // After the last column the cursor wraps to the start of the next line instead of
                // advancing x.
                if (CanBePlacedInNextColumn(columnIndex))
                {
                    columnIndex++;

                    x += _childWidth + Spacing;
                    continue;
                }

                y += _childHeight + Spacing;
                x = 0;
                columnIndex = 0;
            }
        }

        private bool CanBePlacedInNextColumn(int columnIndex)
        {
            return _columnCount > 1 && (columnIndex < _columnCount - 1);
        }

        public void RelayoutActions()
        {
            TriggerLayout();
        }
    }
}
