/*
 * Supplies list rows for fields that hold no value: the list makes one item renderer per row,
 * which binds FieldName from the row's view model and draws it as 18-point text. Rows are a fixed
 * 42 points high, the same value given as the list's height estimate.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Preview.Map
{
    /// <summary>
    /// An empty-field row shows only the field name, inset by PADDING on the left and the right.
    /// </summary>
    public class BusinessCardMapEmptyFieldListRenderer : IListRenderer
    {
        public Color BackgroundColor => Color.Transparent;

        public double? EstimatedItemHeight => 42.0;

        public IRenderer CreateItemRenderer(BaseViewModel listItemViewModel)
        {
            // The view model argument is not read; each row gets a new renderer, which receives
            // its data only through the bindings.
            return new BusinessCardMapEmptyFieldListItemRenderer();
        }

        private class BusinessCardMapEmptyFieldListItemRenderer : IRenderer, IBindableRenderer
        {
            private const double FONT_SIZE = 18.0;
            private const double PADDING = 8.0;

            public string FieldName { get; set; }

            public void CreateBindings(IRendererBindingFactory bindingFactory)
            {
                // The binding set pairs this renderer with BusinessCardMapEmptyFieldItemViewModel,
                // so that view model's FieldName feeds the property drawn in Draw.
                var bindingSet = bindingFactory.CreateBindingSet<BusinessCardMapEmptyFieldListItemRenderer, BusinessCardMapEmptyFieldItemViewModel>();

                bindingSet.Bind(renderer => renderer.FieldName, viewModel => viewModel.FieldName);

                bindingSet.Apply();
            }

            public CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
            {
                // Width follows the offered width spec; the height stays 42 whatever the text
                // length.
                return new CrossSize(sizeSpec.WidthSpec.Dimension, 42.0);
            }

            public void Draw(ICrossCanvas canvas)
            {
                // Shrink(PADDING, 0) insets horizontally only, so the text keeps the full row
                // height.
                var rect = new CrossRect(new CrossPoint(), canvas.Size).Shrink(PADDING, 0d);

                canvas.DrawText(FieldName, rect, CrossFont.Create(FONT_SIZE), DorvaLin.Core.Base.Resource.Colors.ListWidgetItemMainText);
            }
        }
    }
}
