/*
 * Lays out and draws a read-only list of tree items, each as a filled dot followed by its caption,
 * with the item's indent set by its tree level. Binding keeps Items in sync with the view model,
 * and each assignment invalidates the size. Measure turns the items into positioned text
 * rectangles stored in _drawableNodes. Draw then paints a dot and the caption for each stored
 * rectangle, so Measure must run before Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.StringTreeSuggest
{
    public class ReadOnlyTreeFieldRenderer : ViewRendererBase, IBindableRenderer
    {
        private static readonly CrossFont Font =
                    CrossFont.Create(CrossFontSize.Normal, CrossFontStyle.Regular);

        private const int DOT_RADIUS = 3;
        private const int INDENT_X = 16;
        private const int DOT_PADDING = 8;
        private const int ITEM_PADDING = 4;

        /// <summary>
        /// Rebuilt on each Measure call; Draw reads only this list, so items that Measure stopped
        /// before are never drawn.
        /// </summary>
        private List<RenderedReadOnlyTreeNode> _drawableNodes;

        public override DorvaLin.Core.Base.Resource.Color BackgroundColor => Colors.FieldWidgetBackground;

        private class RenderedReadOnlyTreeNode
        {
            public string Caption { get; }

            public CrossRect Rect { get; }

            public RenderedReadOnlyTreeNode(string caption, CrossRect rect)
            {
                Caption = caption;
                Rect = rect;
            }
        }

        private IReadOnlyList<ReadOnlyTreeFieldViewModel.ReadOnlyTreeItemViewModel> _items;
        public IReadOnlyList<ReadOnlyTreeFieldViewModel.ReadOnlyTreeItemViewModel> Items
        {
            // A null assignment reads back as an empty list, so Measure can loop over Items
            // without a null check.
            get => _items ?? Array.Empty<ReadOnlyTreeFieldViewModel.ReadOnlyTreeItemViewModel>();
            set
            {
                _items = value;
                // Forces a new layout pass, which makes Measure rebuild _drawableNodes for the new
                // items.
                InvalidateSize();
            }
        }

        public void CreateBindings(IRendererBindingFactory bindingFactory)
        {
            var bindingSet = bindingFactory.CreateBindingSet<ReadOnlyTreeFieldRenderer, ReadOnlyTreeFieldViewModel>();
            bindingSet.Bind(renderer => renderer.Items, vm => vm.Items);
            bindingSet.Apply();
        }

        /// <summary>
        /// Each caption is measured against the width that is left after its indent, so long
        /// captions wrap within that width and add to the height.
        /// </summary>
        public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
        {
            _drawableNodes = new List<RenderedReadOnlyTreeNode>();
            // Without a definite width, no indent or wrap width can be worked out, so the result
            // is empty and no nodes are stored.
            if (sizeSpec.WidthSpec.Unspecified)
            {
                return CrossSize.Empty;
            }

            var yOffset = 0d;
            foreach (var node in Items)
            {
                // Text starts after the indent plus the dot and its gap, e.g. Level 2 gives 2*16 +
                // 2*3 + 8 = 46.
                var nodePosition = node.Level * INDENT_X + 2 * DOT_RADIUS + DOT_PADDING;
                var width = sizeSpec.WidthSpec.Dimension - nodePosition;
                // Break rather than skip: once an indent leaves no room, this item and all items
                // after it are left out.
                if (width <= 0) { break; }
                var nodeSize = measuringCanvas.MeasureText(node.Caption, Font, width);
                _drawableNodes.Add(new RenderedReadOnlyTreeNode(node.Caption,
                    new CrossRect(nodePosition, yOffset, nodeSize.Width, nodeSize.Height)));
                yOffset += nodeSize.Height + ITEM_PADDING;
            }
            // Drops the trailing padding that was added after the last item.
            return new CrossSize(sizeSpec.WidthSpec.Dimension, yOffset - ITEM_PADDING);
        }

        public override void Draw(ICrossCanvas canvas)
        {
            CrossPath CreateDot(CrossPoint center)
            {
                var path = new CrossPath(center.Offset(-DOT_RADIUS, -DOT_RADIUS));
                path.ArcTo(center, DOT_RADIUS, 0, 2 * Math.PI);
                return path;
            }

            // Height of one line of a sample string in this font, used to centre the dot on a
            // caption's first line even when the caption wraps.
            var textSize = canvas.MeasureText("0,Űy", Font).Height;

            foreach (var dot in _drawableNodes)
            {                
                // The dot's centre sits DOT_PADDING + DOT_RADIUS (11) left of the text, so its
                // right edge ends 8 units before the caption.
                var path = CreateDot(dot.Rect.TopLeft.Offset(-(DOT_PADDING + DOT_RADIUS), textSize / 2));
                canvas.DrawPath(path, CrossPen.Clear, CrossBrush.CreateSolid(Colors.FieldWidgetValueText));

                canvas.DrawText(dot.Caption, dot.Rect, Font, Colors.FieldWidgetValueText,
                    CrossTextHorizontalAlignment.Left,
                    CrossTextVerticalAlignment.Top,
                    CrossTextOptions.None);
            }
        }
    }
}
