/*
 * Extends the headline renderer with an optional progress gauge and an icon placed left of the
 * headline text. It owns a private ProgressRenderer set up as a 64-unit, left-aligned gauge with
 * no empty message, forwards the progress properties to it, and calls its Measure and Draw from
 * its own. The headline is pushed right through GetLeftStartingPosition, which reads the gauge
 * width from the gauge's last Measure.
 */
using System;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary.Badges;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary
{
    public class RecordSummaryRenderer : HeadlineRenderer
    {
        public override Color BackgroundColor { get; } = Colors.RecordSummaryBackgroundColor;

        public int? Progress {
            get => _progressRenderer.Progress;
            set
            {
                if (_progressRenderer.Progress == value)
                {
                    return;
                }

                // This renderer asks for its own new layout as well, since its height and text
                // offset depend on whether a gauge is shown.
                bool needsSizeInvalidation = _progressRenderer.Progress.HasValue != value.HasValue;
                _progressRenderer.Progress = value;

                if (needsSizeInvalidation)
                {
                    InvalidateSize();
                }
                else
                {
                    InvalidateDrawing();
                }
            }
        }
        public string FormattedProgress
        {
            get => _progressRenderer.FormattedProgress;
            set
            {
                _progressRenderer.FormattedProgress = value;
                InvalidateDrawing();
            }
        }

        public Color ProgressCircleColor
        {
            get => _progressRenderer.CircleColor;
            set
            {
                _progressRenderer.CircleColor = value;
                InvalidateDrawing();
            }
        }

        public ICrossImage Icon
        {
            get => _icon;
            set
            {
                // Showing or hiding an icon changes the height and the text offset, so a new
                // layout is needed; setting the same image again is skipped.
                if (_icon == value)
                {
                    return;
                }

                _icon = value;
                InvalidateSize();
            }
        }

        /// <summary>
        /// Gap that GetLeftStartingPosition adds after the gauge width before the text starts.
        /// </summary>
        private const int PROGRESS_TEXT_VERTICAL_SPACE = 16;
        private const int PROGRESS_CIRCLE_WIDTH = 64;
        private const int PADDING_ICON_TOP = 4;
        private const int SPACING_ICON_HEADLINE = 8;
        private const int SPACING_PROGRESS_ICON = 8;
        private const int ICON_SIZE = 32;
        /// <summary>
        /// Fixed at 64 wide and left-aligned; with the empty message turned off, no value means the
        /// gauge measures as zero and takes no room.
        /// </summary>
        private readonly ProgressRenderer _progressRenderer = new ProgressRenderer()
        {
            FixedWidth = PROGRESS_CIRCLE_WIDTH,
            CenterHorizontal = false,
            DisplayEmptyMessage = false,
            ProgressBackgroundColor = Colors.RecordSummaryProgressBackgroundColor
        };

        private ICrossImage _icon;

        public override void CreateBindings(IRendererBindingFactory bindingFactory)
        {
            var bindingSet = bindingFactory.CreateBindingSet<RecordSummaryRenderer, RecordSummaryViewModel>();

            bindingSet.Bind(renderer => renderer.Caption, viewModel => viewModel.Caption);
            bindingSet.Bind(renderer => renderer.Description, viewModel => viewModel.Description);
            bindingSet.Bind(renderer => renderer.Progress, viewModel => viewModel.Progress);
            bindingSet.Bind(renderer => renderer.FormattedProgress, viewModel => viewModel.FormattedProgress);
            bindingSet.Bind(renderer => renderer.ProgressCircleColor, viewModel => viewModel.Color);
            bindingSet.Bind(renderer => renderer.Badges, viewModel => viewModel.Badges);
            bindingSet.Bind(renderer => renderer.Icon, viewModel => viewModel.Icon);

            bindingSet.Apply();
        }

        public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
        {
            if (sizeSpec.WidthSpec.Unspecified)
            {
                return CrossSize.Empty;
            }

            // Measuring the gauge first updates the Width that GetLeftStartingPosition reads
            // during this pass.
            var progressSize = _progressRenderer.Measure(measuringCanvas, sizeSpec);
            var headlineSize = base.Measure(measuringCanvas, sizeSpec);
            // The height is the tallest of the headline, the gauge and the icon block (32 + 4 =
            // 36); a headline 50 tall next to a 64 gauge gives 64. The width is always the full
            // available width.
            var height = Math.Max(headlineSize.Height, progressSize.Height);
            if (Icon != null)
            {
                height = Math.Max(height, ICON_SIZE + PADDING_ICON_TOP);
            }

            return new CrossSize(sizeSpec.WidthSpec.Dimension, height);
        }

        protected override bool IsEmpty()
        {
            // The inner gauge is empty whenever Progress is null, since its empty message is
            // turned off.
            return base.IsEmpty() && _progressRenderer.IsEmpty();
        }

        protected override double GetLeftStartingPosition()
        {
            var left = base.GetLeftStartingPosition();

            if (_progressRenderer.Width > 0)
            {
                // With a 64-wide gauge and an icon, the text starts at base + 64 + 16 + 32 + 8 =
                // base + 120.
                left += _progressRenderer.Width + PROGRESS_TEXT_VERTICAL_SPACE;
            }

            if (Icon != null)
            {
                left += ICON_SIZE + SPACING_ICON_HEADLINE;
            }

            return left;
        }

        protected override double GetLeftHeight() => _progressRenderer.Height;

        public override void Draw(ICrossCanvas canvas)
        {
            base.Draw(canvas);
            _progressRenderer.Draw(canvas);

            if (Icon != null)
            {
                // The icon sits 8 to the right of the gauge, or at 0 when no gauge was measured,
                // and 4 below the top.
                var left = _progressRenderer.Width > 0 ? _progressRenderer.Width + SPACING_PROGRESS_ICON : 0;
                var iconRect = new CrossRect(new CrossPoint(left, PADDING_ICON_TOP), new CrossSize(ICON_SIZE));
                canvas.DrawImage(Icon, iconRect);
            }
        }
    }
}
