/*
 * Renders the list of recognized business card fields as rows, each with an optional icon at the
 * left and one ellipsized line of text beside it. The list renderer hands out a new item renderer
 * for every item. Each item renderer binds IconName and Content from its view model. Measure sizes
 * the row from the text, and Draw paints the icon and text into the measured height.
 */
using System;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Preview.Overview
{
    public class BusinessCardOverviewRecognizedFieldListRenderer : IListRenderer
    {
        public Color BackgroundColor => Colors.ListWidgetBackground;
        /// <summary>
        /// Hint for the list before measuring; it matches the minimum row height that Measure
        /// enforces.
        /// </summary>
        public double? EstimatedItemHeight => 42;

        public IRenderer CreateItemRenderer(BaseViewModel listItemViewModel)
        {
            // The view model argument is not inspected; binding connects the new renderer to its
            // item.
            return new BusinessCardOverviewRecognizedFieldListItemRenderer();
        }

        private class BusinessCardOverviewRecognizedFieldListItemRenderer : IRenderer, IBindableRenderer
        {
            private const double ICON_SIZE = 24;
            private const double ICON_TEXT_SPACE = 8;
            private readonly CrossFont _font = CrossFont.Create(CrossFontSize.Normal, CrossFontStyle.Regular);

            public string Content { get; set; }
            public string IconName { get; set; }

            public void CreateBindings(IRendererBindingFactory bindingFactory)
            {
                var set = bindingFactory
                        .CreateBindingSet<BusinessCardOverviewRecognizedFieldListItemRenderer,
                                BusinessCardOverviewRecognizedFieldItemViewModel>()
                    ;
                set.Bind(renderer => renderer.IconName, viewModel => viewModel.IconName);
                set.Bind(renderer => renderer.Content, viewModel => viewModel.Content);
                set.Apply();
            }

            public CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
            {
                if (sizeSpec.WidthSpec.Unspecified)
                {
                    return CrossSize.Empty;
                }

                // Text gets what remains after the 24-unit icon and the 8-unit gap, e.g. a
                // 360-wide row leaves 328 for text.
                var availTextWidth = sizeSpec.WidthSpec.Dimension - ICON_SIZE - ICON_TEXT_SPACE;
                var textSize = measuringCanvas.MeasureText(Content ?? string.Empty, _font, availTextWidth);
                // Rows are never shorter than 42, so a short single line still gets the full row
                // height for the centred icon.
                return new CrossSize(sizeSpec.WidthSpec.Dimension, Math.Max(42, textSize.Height));
            }

            public void Draw(ICrossCanvas canvas)
            {
                if (!string.IsNullOrEmpty(IconName))
                {
                    // The icon is centred vertically and its top is truncated to a whole number,
                    // e.g. a 42-high row gives (42 - 24) / 2 = 9.
                    var iconRect =
                            new CrossRect(0, (int)((canvas.Size.Height - ICON_SIZE)/2), ICON_SIZE, ICON_SIZE)
                            ;
                    canvas.DrawImage(CrossImage.FromResource(IconName), iconRect,
                            CrossImageScaling.AspectFit);
                }

                var availWidth = canvas.Size.Width - ICON_SIZE - ICON_TEXT_SPACE;
                if (availWidth > 0)
                {
                    // Text starts at x = 32, the icon width plus the gap, whether or not an icon
                    // is drawn.
                    var mainTextRect = new CrossRect(new CrossPoint(32, 0),
                            new CrossSize(availWidth, canvas.Size.Height));

                    canvas.DrawText(Content, mainTextRect, CrossFont.Create(CrossFontSize.Normal),
                            Colors.ListWidgetItemMainText,
                            CrossTextHorizontalAlignment.Left, CrossTextVerticalAlignment.Middle,
                            CrossTextOptions.Ellipsize);
                }
            }
        }
    }
}
