using System;
using System.Linq;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter
{
    public sealed class FixedHeightEqualWidthFlowLayouter : LayouterBase
    {
        private readonly int _childHeight;
        private double _childWidth;
        private int _columnCount;

        public double? MinChildWidth { get; set; }

        public FixedHeightEqualWidthFlowLayouter(int childHeight)
        {
            _childHeight = childHeight;
        }

        public override CrossSize Measure(CrossSizeSpec sizeSpec, CrossSize visibleSize)
        {
            // With no children or no known nonzero width nothing can be arranged; a column count
            // of 0 also makes Layout skip its work.
            if (Children == null || Children.Length == 0 || sizeSpec.WidthSpec.Unspecified || sizeSpec.WidthSpec.Dimension == 0)
            {
                _columnCount = 0;
                return CrossSize.Empty;
            }

            // The tile width is the largest measured visible child width, never less than
            // MinChildWidth and never more than the parent width; every child is then measured
            // again at exactly that width.
            _childWidth = MinChildWidth ?? 0;

            var childWidthSpec = CrossDimensionSpec.CreateAtMost(sizeSpec.WidthSpec.Dimension);
            var childHeightSpec = CrossDimensionSpec.CreateExact(_childHeight);

            foreach (ICrossView child in GetVisibleChildren())
            {
                var measuredSize = child.Measure(new CrossSizeSpec(childWidthSpec, childHeightSpec));
                _childWidth = Math.Max(_childWidth, measuredSize.Width);
            }

            var parentWidth = sizeSpec.WidthSpec.Dimension;
            if (_childWidth > parentWidth)
                _childWidth = parentWidth;

            foreach (ICrossView child in Children)
            {
                child.Measure(new CrossSizeSpec(CrossDimensionSpec.CreateExact(_childWidth), CrossDimensionSpec.CreateExact(_childHeight)));
            }

            _columnCount = CalculateColumnCount(parentWidth);

            // Only visible children take up cells. For example, 5 visible children in 2 columns
            // give 3 rows.
            var rowCount = Math.Ceiling(GetVisibleChildren().Count() / (float) _columnCount);

            var resultHeight = rowCount * _childHeight;

            // I has been proposed to add a last item spacing here using "+ Spacing" instead of "- Spacing".
            // However, since this layout is placed inside a content frame right now, this means that we would have to adjust both layout measurements, the inner and the content frame.
            // So we leave the last spacing out for now.
            var resultExtraSpacing = (rowCount - 1) * Spacing;

            var resultSize = Math.Max(0, resultHeight + resultExtraSpacing);

            return new CrossSize(parentWidth, resultSize);
        }

        /// <summary>
        /// Each column after the first needs its width plus one spacing. For example, a width of
        /// 350 with tile 100 and spacing 10 fits 1 + 2 = 3 columns. The result is always at least
        /// 1.
        /// </summary>
        private int CalculateColumnCount(double parentWidth)
        {
            var columnCount = 1;

            // decrement once, to eventually leave out the spacing to the right of the last column.
            if (parentWidth >= _childWidth)
                parentWidth -= _childWidth;

            while (parentWidth >= (_childWidth + Spacing))
            {
                columnCount++;
                parentWidth -= (_childWidth + Spacing);
            }

            return columnCount;
        }

        public override void Layout(CrossRect rect)
        {
            if (_columnCount == 0)
                return;
            
            double top = 0;
            double left = 0;

            var columnIndex = 0;

            // The visible-children filter must match the one in Measure, or rows would be counted
            // differently from how they are placed.
            foreach (ICrossView child in Children.Where(child => child.IsVisible))
            {
                var itemRect = new CrossRect(left, top, _childWidth, _childHeight);

                child.Layout(itemRect);

                // place in next column.
                if (CanBePlacedInNextColumn(columnIndex))
                {
                    columnIndex++;
                    left += _childWidth + Spacing;
                }
                else //first column in a new row.
                {
                    top += _childHeight + Spacing;
                    left = 0;
                    columnIndex = 0;
                }
            }
        }

        private bool CanBePlacedInNextColumn(int columnIndex)
        {
            // In a single column every child starts a new row.
            return _columnCount > 1 && columnIndex < (_columnCount - 1);
        }

        public void Relayout()
        {
            TriggerLayout();
        }
    }
}
