/*
 * Draws the rows of the list of unrecognized business card fields. Each row binds its Content text
 * from BusinessCardOverviewUnrecognizedFieldListItemViewModel. From left to right it draws a
 * warning icon, the text and an arrow icon, on a fixed 42 height that matches EstimatedItemHeight.
 * The icons are loaded once and shared by all rows.
 */
using DorvaLin.Core.Base.Feature;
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
    public class BusinessCardOverviewUnrecognizedFieldListRenderer : IListRenderer
    {
        public Color BackgroundColor => Color.Transparent;

        public double? EstimatedItemHeight => 42.0;

        /// <summary>
        /// Returns a new renderer per call regardless of the view model, which reaches it only
        /// through the binding.
        /// </summary>
        public IRenderer CreateItemRenderer(BaseViewModel listItemViewModel)
        {
            return new BusinessCardOverviewUnrecognizedFieldListItemRenderer();
        }

        private class BusinessCardOverviewUnrecognizedFieldListItemRenderer : IRenderer, IBindableRenderer
        {
            private static readonly ICrossImage WarnIcon = CrossImage.FromResource("message_warn");
            private static readonly ICrossImage ArrowIcon = CrossImage.FromResource("ic_arrow");
            private const double PADDING = 8;
            private const double WARN_ICON_SIZE = 24;
            private const double ICON_TEXT_SPACE = 8;
            private const double ARROW_ICON_SIZE = 32;

            public string Content { get; set; }

            public void CreateBindings(IRendererBindingFactory bindingFactory)
            {
                var bindingSet = bindingFactory.CreateBindingSet<BusinessCardOverviewUnrecognizedFieldListItemRenderer, BusinessCardOverviewUnrecognizedFieldListItemViewModel>();

                bindingSet.Bind(renderer => renderer.Content, viewModel => viewModel.Content);

                bindingSet.Apply();
            }

            public CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
            {
                return new CrossSize(sizeSpec.WidthSpec.Dimension, 42.0);
            }

            public void Draw(ICrossCanvas canvas)
            {
                // The warning icon is centered vertically, with the offset truncated to an
                // integer. For height 42: (42 - 24) / 2 = 9.
                var iconRect = new CrossRect(PADDING, (int) ((canvas.Size.Height - WARN_ICON_SIZE) / 2.0), WARN_ICON_SIZE, WARN_ICON_SIZE);
                canvas.DrawImage(WarnIcon, iconRect, CrossImageScaling.AspectFit);

                // The text area is the width minus 80 (24 + 8 + 32 + 8 + 8). At width 80 or less
                // it is zero or negative, so no text is drawn.
                var contentWidth = canvas.Size.Width - WARN_ICON_SIZE - ICON_TEXT_SPACE - ARROW_ICON_SIZE - PADDING * 2.0;
                if (contentWidth > 0)
                {
                    // The text starts at x 40, after the warning icon and gap. It ends at width
                    // minus 40, where the arrow begins.
                    var contentRect = new CrossRect(WARN_ICON_SIZE + ICON_TEXT_SPACE + PADDING, 0, contentWidth, canvas.Size.Height);
                    canvas.DrawText(Content, contentRect, CrossFont.Create(18), DorvaLin.Core.Base.Resource.Colors.ListWidgetItemMainText);
                }

                // The arrow is right-aligned inside the padding and centered vertically. For
                // height 42 its y is (42 - 32) / 2 = 5.
                var arrowIconRect = new CrossRect(canvas.Size.Width - PADDING - ARROW_ICON_SIZE, (int) ((canvas.Size.Height - ARROW_ICON_SIZE) / 2.0), ARROW_ICON_SIZE, ARROW_ICON_SIZE);
                canvas.DrawImage(ArrowIcon, arrowIconRect, CrossImageScaling.AspectFit);
            }
        }
    }
}
