/*
 * Lays out and draws a tag's details panel: description, then a category icon with its text, then
 * a link title, stacked top to bottom with spacing between the parts that are present.
 * TagDetailsFormContent supplies the form's root widget, a TagDetailsRenderer bound to the same
 * TagViewModel. Measure computes each part's rectangle and stores it in fields, which Draw and
 * OnTapped then reuse, so Measure has to run before the other two for them to show or hit
 * anything. A part whose rectangle is null is skipped in both drawing and tapping.
 */
using System;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.ViewModel.Form.Custom;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Tags
{
    public class TagDetailsFormContent : ICustomFormContent
    {
        private readonly TagViewModel _tagViewModel;

        public TagDetailsFormContent(TagViewModel tagViewModel)
        {
            _tagViewModel = tagViewModel;
        }


        public void Configure(ICustomFormConfigurator configurator)
        {
            // The root widget is created lazily by the configurator, and the renderer factory it
            // registers builds a fresh TagDetailsRenderer over the shared view model each time it
            // is invoked.
            configurator.WithRootWidget(() => configurator.AddRenderableWidget(() => new TagDetailsRenderer(_tagViewModel), _tagViewModel));
        }

        public void OnFormCreated(ICustomForm customForm)
        {            
        }

        public void OnFormUnloading()
        {
        }

        public class TagDetailsRenderer : ViewRendererBase, ITapInteractiveRenderer
        {
            public override Color BackgroundColor => Color.Transparent;

            private readonly CrossFont _normalFont = CrossFont.Create(CrossFontSize.Normal);
            private readonly CrossFont _smallFont = CrossFont.Create(CrossFontSize.Small);
            private readonly ICrossImage _categoryIcon = CrossImage.FromResource("widget_tags_category");
            private readonly TagViewModel _tagViewModel;

            /// <summary>
            /// Set by Measure in renderer-local coordinates starting at the origin, and read by
            /// Draw and OnTapped; null means that part is absent.
            /// </summary>
            private CrossRect? _descriptionRect;
            private CrossRect? _categoryIconRect;
            private CrossRect? _categoryTextRect;
            private CrossRect? _linkRect;            

            public TagDetailsRenderer(TagViewModel tagViewModel)
            {
                _tagViewModel = tagViewModel;
            }

            public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
            {
                _descriptionRect = null;
                _categoryIconRect = null;
                _categoryTextRect = null;

                // Width is capped at 300 when unspecified or when an at-most bound of 300 or more
                // is given, otherwise the given dimension is used; e.g. at-most 500 gives 300,
                // at-most 200 gives 200, and an exact 500 stays 500.
                var width = sizeSpec.WidthSpec.Unspecified || (sizeSpec.WidthSpec.Dimension >= 300 && sizeSpec.WidthSpec.IsAtMost) ? 300 : sizeSpec.WidthSpec.Dimension;
                double renderedWidth = 0;
                double renderedHeight = 0;

                if (!string.IsNullOrEmpty(_tagViewModel.Description))
                {
                    var sz = measuringCanvas.MeasureText(_tagViewModel.Description, _normalFont, width);
                    _descriptionRect = new CrossRect(CrossPoint.Origin, sz);
                    renderedWidth = Math.Max(renderedWidth, sz.Width);
                    // Heights are rounded so the next part starts on a whole-unit row.
                    renderedHeight = Math.Round(sz.Height);
                }

                if (!string.IsNullOrEmpty(_tagViewModel.Category))
                {
                    // Spacing is inserted only when something is already laid out above, so the
                    // first visible part starts at y = 0.
                    if (renderedHeight > 0)
                    {
                        renderedHeight += Dimensions.TagDetailsItemSpacing;
                    }

                    _categoryIconRect = new CrossRect(0, renderedHeight, Dimensions.TagDetailsCategoryIconSize, Dimensions.TagDetailsCategoryIconSize);

                    // The category text may use only the width left after the icon and the gap
                    // beside it.
                    var categorySize = measuringCanvas.MeasureText(_tagViewModel.Category, _smallFont, width - _categoryIconRect.Value.Right - Dimensions.TagDetailsCategoryIconTextSpacing);

                    // A text taller than the icon centres the icon vertically against it; e.g.
                    // 20-high text beside a 16-high icon shifts the icon down by round(4 / 2) = 2.
                    // A shorter text stays top-aligned with the icon.
                    if (categorySize.Height > _categoryIconRect.Value.Height)
                    {
                        _categoryIconRect = _categoryIconRect.Value.Offset(0, Math.Round((categorySize.Height - _categoryIconRect.Value.Height) / 2));
                    }
                    
                    _categoryTextRect = new CrossRect(_categoryIconRect.Value.Right + Dimensions.TagDetailsCategoryIconTextSpacing, renderedHeight, categorySize.Width, categorySize.Height);
                    renderedWidth = Math.Max(renderedWidth, _categoryTextRect.Value.Right);
                    // The row ends at whichever of icon or text reaches lower.
                    renderedHeight = Math.Round(Math.Max(_categoryIconRect.Value.Bottom, _categoryTextRect.Value.Bottom));
                }

                // The link is measured against the full width, like the description, because it
                // has no icon beside it.
                if (_tagViewModel.HasLink)
                {
                    if (renderedHeight > 0)
                    {
                        renderedHeight += Dimensions.TagDetailsItemSpacing;
                    }

                    var linkSize = measuringCanvas.MeasureText(_tagViewModel.LinkTitle, _normalFont, width);
                    _linkRect = new CrossRect(0, renderedHeight, linkSize.Width, linkSize.Height);
                    renderedWidth = Math.Max(renderedWidth, _linkRect.Value.Right);
                    renderedHeight = _linkRect.Value.Bottom;
                }

                // Returns the bounding size of all present parts; with nothing to show this is 0
                // by 0.
                return new CrossSize(renderedWidth, renderedHeight);
            }

            public override void Draw(ICrossCanvas canvas)
            {
                if (_descriptionRect != null)
                {
                    canvas.DrawText(_tagViewModel.Description, _descriptionRect.Value, _normalFont, Colors.TagDetailsDescriptionColor);
                }

                if (_categoryIconRect != null)
                {
                    canvas.DrawImage(_categoryIcon, _categoryIconRect.Value);
                }

                if (_categoryTextRect != null)
                {
                    canvas.DrawText(_tagViewModel.Category, _categoryTextRect.Value, _smallFont, Colors.TagDetailsCategoryColor);
                }

                if (_linkRect != null)
                {
                    canvas.DrawText(_tagViewModel.LinkTitle, _linkRect.Value, _normalFont, Colors.TagDetailsLinkColor);
                }
            }

            public void OnTapped(CrossPoint location)
            {
                if (_linkRect != null)
                {
                    // The tap point is tested directly against the rectangle from the last
                    // Measure, so it has to be in the same renderer-local coordinates.
                    if (_linkRect.Value.Contains(location))
                    {
                        _tagViewModel.OpenLink();
                    }
                }
            }
        }
    }
}
