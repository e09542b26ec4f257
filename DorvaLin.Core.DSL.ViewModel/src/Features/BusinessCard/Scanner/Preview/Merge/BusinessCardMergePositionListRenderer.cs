/*
 * Draws the rows of the business card merge list. Each row binds a left and right
 * BusinessCardMergeOption from BusinessCardMergePositionListItemViewModel and draws both values
 * side by side on one 42-high line. Highlighted values get the merge highlight color. When the two
 * texts do not fit together, the highlighted side is kept at its measured width, within a cap. The
 * other side receives whatever room is left. If neither side is highlighted, the measured widths
 * are used unchanged.
 */
using System;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Preview.Merge
{
    public class BusinessCardMergePositionListRenderer : IListRenderer
    {
        public Color BackgroundColor => Color.Transparent;

        public double? EstimatedItemHeight => 42.0;

        public IRenderer CreateItemRenderer(BaseViewModel listItemViewModel)
        {
            return new BusinessCardMergePositionListItemRenderer();
        }

        private class BusinessCardMergePositionListItemRenderer : IRenderer, IBindableRenderer
        {
            private const double FONT_SIZE = 18.0;
            private const double PADDING = 8.0;
            private const double PADDING_BETWEEN_LEFT_AND_RIGHT_VALUE = 8.0;
            private const double VALUE_MIN_WIDTH = 48;

            public BusinessCardMergeOption LeftValue { get; set; }
            public BusinessCardMergeOption RightValue { get; set; }

            public void CreateBindings(IRendererBindingFactory bindingFactory)
            {
                var bindingSet = bindingFactory.CreateBindingSet<BusinessCardMergePositionListItemRenderer, BusinessCardMergePositionListItemViewModel>();

                bindingSet.Bind(renderer => renderer.LeftValue, viewModel => viewModel.LeftValue);
                bindingSet.Bind(renderer => renderer.RightValue, viewModel => viewModel.RightValue);

                bindingSet.Apply();
            }

            public CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
            {
                return new CrossSize(sizeSpec.WidthSpec.Dimension, 42.0);
            }

            /// <summary>
            /// Null or empty text measures as 0 without calling the canvas. Other text is measured
            /// with the row font, with contentWidth passed as the width limit.
            /// </summary>
            private double MeasureTextWidth(ICrossMeasuringCanvas measuringCanvas, string text, double contentWidth)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    var textSize = measuringCanvas.MeasureText(text, CrossFont.Create(FONT_SIZE), contentWidth, 1, out var _);

                    return textSize.Width;
                }

                return 0;
            }

            public void Draw(ICrossCanvas canvas)
            {
                // The content area is the row width minus 8 padding on each side.
                var contentWidth = canvas.Size.Width - PADDING * 2;
                var leftValueColor = LeftValue.Highlight ? DorvaLin.Core.Base.Resource.Colors.BusinessCardMergeFormHighlightColor : DorvaLin.Core.Base.Resource.Colors.ListWidgetItemMainText;
                var rightValueColor = RightValue.Highlight ? DorvaLin.Core.Base.Resource.Colors.BusinessCardMergeFormHighlightColor : DorvaLin.Core.Base.Resource.Colors.ListWidgetItemMainText;
                // Draw reads Value and Highlight from both options, so both bound options must be
                // set before a row is drawn.
                var leftValueWidth = MeasureTextWidth(canvas, LeftValue.Value, contentWidth);
                var rightValueWidth = MeasureTextWidth(canvas, RightValue.Value, contentWidth);

                // Width 300 gives contentWidth 284. A left of 200 and a right of 150 need 200 + 8
                // + 150 = 358, which is more than 284, so a highlighted side is shrunk.
                if (leftValueWidth + PADDING_BETWEEN_LEFT_AND_RIGHT_VALUE + rightValueWidth > contentWidth)
                {
                    if (LeftValue.Highlight)
                    {
                        // Continuing the example: left = min(200, 284 - 48) - 8 = 192, and right =
                        // 284 - 192 = 92. The cap leaves the other side at least 48 before the gap
                        // is removed.
                        leftValueWidth = Math.Min(leftValueWidth, contentWidth - VALUE_MIN_WIDTH) - PADDING_BETWEEN_LEFT_AND_RIGHT_VALUE;
                        rightValueWidth = contentWidth - leftValueWidth;
                    }
                    else if (RightValue.Highlight)
                    {
                        rightValueWidth = Math.Min(rightValueWidth, contentWidth - VALUE_MIN_WIDTH) - PADDING_BETWEEN_LEFT_AND_RIGHT_VALUE;
                        leftValueWidth = contentWidth - rightValueWidth;
                    }
                }

                // Continuing the example: the left rect starts at 8 with width 192 + 8 = 200. The
                // right rect starts 8 past its right edge, at 216, with width 92.
                var leftValueRect = new CrossRect(PADDING, 0, leftValueWidth + PADDING, canvas.Size.Height);
                var rightValueRect = new CrossRect(leftValueRect.Right + PADDING_BETWEEN_LEFT_AND_RIGHT_VALUE, 0, rightValueWidth, canvas.Size.Height);

                canvas.DrawText(LeftValue.Value, leftValueRect, CrossFont.Create(FONT_SIZE), leftValueColor);
                canvas.DrawText(RightValue.Value, rightValueRect, CrossFont.Create(FONT_SIZE), rightValueColor);
            }
        }
    }
}
