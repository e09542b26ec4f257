/*
 * Draws the rows of the field-mapping list, one row per assigned field. Each row binds the field
 * name and value from BusinessCardMapAssignedFieldItemViewModel and draws the name column, the
 * value column and a right arrow. Every row is 42 high, which matches EstimatedItemHeight.
 */
using System;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Preview.Map
{
    public class BusinessCardMapAssignedFieldListRenderer : IListRenderer
    {
        public Color BackgroundColor => Color.Transparent;

        public double? EstimatedItemHeight => 42.0;

        /// <summary>
        /// Ignores the passed view model and returns a fresh renderer on every call. Its data
        /// arrives only through the bindings below.
        /// </summary>
        public IRenderer CreateItemRenderer(BaseViewModel listItemViewModel)
        {
            return new BusinessCardMapAssignedFieldListItemRenderer();
        }

        private class BusinessCardMapAssignedFieldListItemRenderer : IRenderer, IBindableRenderer
        {
            private const double FONT_SIZE = 18.0;
            private const double PADDING = 8.0;
            private const double FIELD_NAME_RATIO = 0.3;
            private const double FIELD_NAME_MIN_WIDTH = 130.0;
            private const double RIGHT_ARROW_SIZE = 32;
            private const double RIGHT_ARROW_VERTICAL_PADDING = 5;
            /// <summary>
            /// Loaded once and shared by every row renderer.
            /// </summary>
            private static readonly ICrossImage RightArrow = CrossImage.FromResource("ic_arrow");

            public string FieldName { get; set; }
            public string FieldValue { get; set; }

            public void CreateBindings(IRendererBindingFactory bindingFactory)
            {
                var bindingSet = bindingFactory.CreateBindingSet<BusinessCardMapAssignedFieldListItemRenderer, BusinessCardMapAssignedFieldItemViewModel>();

                bindingSet.Bind(renderer => renderer.FieldName, viewModel => viewModel.FieldName);
                bindingSet.Bind(renderer => renderer.FieldValue, viewModel => viewModel.FieldValue);

                bindingSet.Apply();
            }

            public CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
            {
                // Takes the full offered width and a fixed 42 height. Text length never changes
                // the row height.
                return new CrossSize(sizeSpec.WidthSpec.Dimension, 42.0);
            }

            /// <summary>
            /// Width 400: the text area is 400 - 32 - 16 = 352. The name column is max(130, 105.6)
            /// = 130 at x 8. The value column is 352 - 130 = 222 at x 130 + 16 = 146.
            /// </summary>
            public void Draw(ICrossCanvas canvas)
            {
                var totalTextWidth = canvas.Size.Width - RIGHT_ARROW_SIZE - PADDING * 2;
                // The name column gets 30% of the text area, but never less than 130. On narrow
                // rows this minimum shrinks the value column instead.
                var fieldNameMaxWidth = Math.Max(FIELD_NAME_MIN_WIDTH, totalTextWidth * FIELD_NAME_RATIO);
                var fieldValueWidth = totalTextWidth - fieldNameMaxWidth;

                DrawText(canvas, FieldName, PADDING, fieldNameMaxWidth);
                DrawText(canvas, FieldValue, fieldNameMaxWidth + PADDING * 2, fieldValueWidth);
                DrawRightArrow(canvas);
            }

            private void DrawText(ICrossCanvas canvas, string text, double x, double width)
            {
                canvas.DrawText(text, new CrossRect(x, 0.0, width, canvas.Size.Height), CrossFont.Create(FONT_SIZE), DorvaLin.Core.Base.Resource.Colors.ListWidgetItemMainText);
            }

            private void DrawRightArrow(ICrossCanvas canvas)
            {
                // The arrow sits 8 from the right edge, 5 from the top and 32 square. For width
                // 400 that gives x 360, fitting inside the 42 row.
                var rightArrowRect = new CrossRect(canvas.Size.Width - PADDING - RIGHT_ARROW_SIZE, RIGHT_ARROW_VERTICAL_PADDING, RIGHT_ARROW_SIZE, RIGHT_ARROW_SIZE);
                canvas.DrawImage(RightArrow, rightArrowRect, CrossImageScaling.AspectFit);
            }
        }
    }
}
