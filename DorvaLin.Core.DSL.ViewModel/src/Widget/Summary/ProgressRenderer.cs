/*
 * Draws a circular percentage gauge, or a fixed text message when there is no value. Measure must
 * run before Draw, because it stores the gauge rectangle, radius and ring thickness in fields that
 * Draw, Width and Height read. The setters choose between a new layout and a repaint: moving
 * Progress between null and a number changes what Measure returns, while the other changes only
 * repaint. CreateBindings connects the properties to a ScriptedProgressViewModel. The font size of
 * the centre text is computed on the first draw and kept until FormattedProgress changes.
 */
using System;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary
{
    public class ProgressRenderer : ViewRendererBase, IBindableRenderer
    {
        /// <summary>
        /// Width cap for the gauge when FixedWidth is not set; the gauge is never wider than the
        /// smaller of this and the available width.
        /// </summary>
        private const int MAX_WIDTH = 290;

        /// <summary>
        /// Limits that CalculateCircleThickness clamps the ring width to.
        /// </summary>
        private const int PROGRESS_CIRCLE_MIN_THICKNESS = 3;
        private const int PROGRESS_CIRCLE_MAX_THICKNESS = 30;

        /// <summary>
        /// Sizing of the empty-state text; the minimum height keeps the placeholder at least 100
        /// units tall even for short text.
        /// </summary>
        private const int EMPTY_MESSAGE_TEXT_SIZE = 16;
        private const int EMPTY_MESSAGE_PADDING_TOP = 20;
        private const int EMPTY_MESSAGE_MIN_HEIGHT = 100;

        public bool CenterHorizontal { get; set; } = true;

        public bool DisplayEmptyMessage { get; set; } = true;

        public int? Progress
        {
            get => _progress;
            set
            {
                if (_progress == value)
                {
                    return;
                }

                // Only a change between null and a number changes the measured size (gauge versus
                // message or nothing), so only that case asks for a new layout; a change from 40
                // to 60 just repaints.
                bool needsSizeInvalidation = _progress.HasValue != value.HasValue;
                _progress = value;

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
            get => _formattedProgress;
            set
            {
                if (_formattedProgress == value)
                {
                    return;
                }

                _formattedProgress = value;
                // Clearing the cached size makes the next DrawProgress fit the font to the new
                // text.
                _progressFontSize = null;

                InvalidateDrawing();
            }
        }

        /// <summary>
        /// Setting this triggers neither layout nor repaint; the colour is read on the next Draw.
        /// </summary>
        public Color ProgressBackgroundColor { get; set; } = Colors.ProgressWidgetBackgroundColor;

        public Color CircleColor
        {
            get => _circleColor;
            set
            {
                _circleColor = value;
                InvalidateDrawing();
            }
        }

        public CrossDimension? MaxHeight
        {
            get => _maxHeight;
            set
            {
                _maxHeight = value;
                InvalidateSize();
            }
        }

        /// <summary>
        /// Replaces MAX_WIDTH as the width cap; it is read on the next Measure, and setting it
        /// requests nothing.
        /// </summary>
        public double? FixedWidth { get; set; }

        /// <summary>
        /// Both report the rectangle from the last Measure, so they are 0 before the first Measure
        /// or when nothing is shown.
        /// </summary>
        public double Width => _progressRect.Width;
        public double Height => _progressRect.Height;

        public override Color BackgroundColor => ProgressBackgroundColor;

        #region Instance Fields

        private CrossRect _progressRect; 
        private int? _progress;
        private string _formattedProgress;
        private double _circleRadius;
        private double _circleThickness;
        private double? _progressFontSize;
        private Color _circleColor;
        private CrossDimension? _maxHeight;

        #endregion

        /// <summary>
        /// True only when neither the gauge nor the message would be drawn.
        /// </summary>
        public bool IsEmpty() => Progress == null && DisplayEmptyMessage == false;

        public void CreateBindings(IRendererBindingFactory bindingFactory)
        {
            var bindingSet = bindingFactory.CreateBindingSet<ProgressRenderer, ScriptedProgressViewModel>();

            bindingSet.Bind(renderer => renderer.Progress, vm => vm.Progress);
            bindingSet.Bind(renderer => renderer.FormattedProgress, vm => vm.FormattedProgress);
            bindingSet.Bind(renderer => renderer.CircleColor, vm => vm.Color);
            bindingSet.Bind(renderer => renderer.MaxHeight, vm => vm.MaxHeight);

            bindingSet.Apply();
        }
       
        public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
        {
            // Without a width constraint nothing can be sized, so the stored rectangle is reset as
            // well and Width and Height report 0.
            if (sizeSpec.WidthSpec.Unspecified)
            {
                _progressRect = new CrossRect(0, 0, 0, 0);
                return CrossSize.Empty;
            }

            if (Progress.HasValue)
            {
                _progressRect = MeasureProgress(sizeSpec);
                return _progressRect.Size;
            }

            // The message takes the full available width, and its height is the text height plus
            // the top padding, but at least EMPTY_MESSAGE_MIN_HEIGHT; text 19 tall gives max(39,
            // 100) = 100.
            if (DisplayEmptyMessage)
            {
                var fmSize = measuringCanvas.MeasureText(Resource.Strings.Strings.NoDataRecordsAvailableMessage,
                    CrossFont.Create(EMPTY_MESSAGE_TEXT_SIZE, CrossFontStyle.Regular));
                _progressRect = new CrossRect(CrossPoint.Origin,
                    new CrossSize(sizeSpec.WidthSpec.Dimension, Math.Max(fmSize.Height + EMPTY_MESSAGE_PADDING_TOP, EMPTY_MESSAGE_MIN_HEIGHT)));
                return _progressRect.Size;
            }

            _progressRect = new CrossRect(0, 0, 0, 0);
            return CrossSize.Empty;
        }

        /// <summary>
        /// Reads the geometry stored by the last Measure, so it must follow a Measure.
        /// </summary>
        public override void Draw(ICrossCanvas canvas)
        {
            if (Progress.HasValue)
            {
                DrawProgress(canvas, Progress.Value);
            }
            else if (DisplayEmptyMessage)
            {
                DrawEmptyMessage(canvas);
            }
        }

        private CrossRect MeasureProgress(CrossSizeSpec sizeSpec)
        {
            if (sizeSpec.WidthSpec.Unspecified || Progress == null)
            {
                return new CrossRect(0, 0, 0, 0);
            }

            // With 500 available and no FixedWidth, width = min(290, 500) = 290; a MaxHeight of
            // 200 then gives a diameter of 200, a radius of 100 and a thickness of 14.
            var defaultWidth = FixedWidth ?? MAX_WIDTH;
            double width = Math.Min(defaultWidth, sizeSpec.WidthSpec.Dimension);
            var progressSize = MaxHeight != null ? Math.Min(MaxHeight.Value, width) : width;
            
            _circleRadius = progressSize / 2.0;
            _circleThickness = CalculateCircleThickness(progressSize);

            // Centering uses the full available width, so with 500 available and a diameter of 200
            // the left edge is (500 - 200) / 2 = 150; otherwise the gauge sits at the left edge.
            var topLeft = CenterHorizontal ? new CrossPoint((sizeSpec.WidthSpec.Dimension - progressSize) / 2.0, 0) : CrossPoint.Origin;
            var size = new CrossSize(2 * _circleRadius, 2 * _circleRadius);

            return new CrossRect(topLeft, size);
        }

        /// <summary>
        /// The thickness is 7% of the diameter, clamped to 3..30: 64 gives 4.48, 20 gives 1.4 and
        /// so 3, and 500 gives 35 and so 30.
        /// </summary>
        private double CalculateCircleThickness(double circleWidth)
        {
            var thickness = circleWidth * 0.07;

            if (thickness < PROGRESS_CIRCLE_MIN_THICKNESS)
            {
                return PROGRESS_CIRCLE_MIN_THICKNESS;
            }

            if (thickness > PROGRESS_CIRCLE_MAX_THICKNESS)
            {
                return PROGRESS_CIRCLE_MAX_THICKNESS;
            }

            return thickness;
        }

        #region Circle Progress

        /// <summary>
        /// The text is fitted to the radius, not the diameter. The starting size comes from the
        /// radius and is clamped to 100..200. While the measured text is wider than the radius, the
        /// size is scaled by radius / text width and measured again, at most three times. The
        /// result is never below 10.
        /// </summary>
        private double ScaleFont(ICrossMeasuringCanvas measuringCanvas, double circleRadius,  string text)
        {
            var availableWidth = circleRadius;
            const double fontSizeFactor = 0.3448275862068966;
            double fontSize = Math.Max(100, Math.Min(200,  availableWidth * fontSizeFactor));
            var fmSize = measuringCanvas.MeasureText(text, CrossFont.Create(fontSize));

            const int MAX_ITERATIONS = 3;
            // Counts down from MAX_ITERATIONS and stops early once the text fits.
            for (int i = MAX_ITERATIONS; fmSize.Width > availableWidth && i > 0; i--)
            {
                fontSize *= (availableWidth / fmSize.Width);
                fmSize = measuringCanvas.MeasureText(text, CrossFont.Create(fontSize));
            }

            return Math.Max(10, fontSize);
        }

        /// <summary>
        /// Paints in layers: a full disc in the inactive colour, then a wedge in CircleColor
        /// starting at the top (-π/2), then a disc in the background colour with radius minus
        /// thickness that covers the middle and leaves only a ring, then the text.
        /// </summary>
        private void DrawProgress(ICrossCanvas canvas, int progress)
        {
            var center = new CrossPoint(_progressRect.Left + _circleRadius, _circleRadius);
            var start = new CrossPoint(_progressRect.Left + _circleRadius, 0);

            var innerActiveArc = new CrossPath(start);
            innerActiveArc.ArcTo(center, _circleRadius, -0.5 * Math.PI, 2 * Math.PI);
            
            canvas.DrawPath(innerActiveArc, CrossPen.Clear, CrossBrush.CreateSolid(Resource.Colors.ProgressWidgetInactiveArcColor));

            // The fraction of a full turn, so progress 25 gives π/2 and 100 gives 2π, the same
            // value the full disc above uses.
            double endAngle = 2 * Math.PI * (((double) progress) / 100);

            // Starting at the centre, drawing a line to the top and closing after the arc makes a
            // filled pie wedge rather than a thin arc.
            var outerActiveArc = new CrossPath(center);
            outerActiveArc.LineTo(start);
            outerActiveArc.ArcTo(center, _circleRadius, -0.5 * Math.PI, endAngle);
            outerActiveArc.Close();

            canvas.DrawPath(outerActiveArc, CrossPen.Clear, CrossBrush.CreateSolid(CircleColor));

            var innerCircle = new CrossPath(new CrossPoint(_progressRect.Left + _circleRadius, 0));
            innerCircle.ArcTo(center, _circleRadius - _circleThickness, -0.5 * Math.PI, 2 * Math.PI);
            canvas.DrawPath(innerCircle, CrossPen.Clear, CrossBrush.CreateSolid(ProgressBackgroundColor));

            var progressFmRect = center.RectFromCenter(new CrossSize(2 * _circleRadius, 2 * _circleRadius));
            // The drawing canvas is also used to measure the text, and the result stays cached
            // until FormattedProgress is set again.
            if (!_progressFontSize.HasValue)
            {
                _progressFontSize = ScaleFont(canvas, _circleRadius, FormattedProgress);
            }

            canvas.DrawText(FormattedProgress, progressFmRect, CrossFont.Create(_progressFontSize.Value, CrossFontStyle.Regular), Resource.Colors.ProgressWidgetValueColor,
                CrossTextHorizontalAlignment.Center, CrossTextVerticalAlignment.Middle, CrossTextOptions.None);
        }
        #endregion

        private void DrawEmptyMessage(ICrossCanvas canvas)
        {
            // The text rectangle is moved down by the top padding that Measure added to the
            // height, and the text is centred horizontally.
            var textRect = _progressRect.Offset(0, EMPTY_MESSAGE_PADDING_TOP);
            canvas.DrawText(Resource.Strings.Strings.NoDataRecordsAvailableMessage, textRect, CrossFont.Create(EMPTY_MESSAGE_TEXT_SIZE, CrossFontStyle.Regular), Resource.Colors.ProgressWidgetEmptyMessageColor, CrossTextHorizontalAlignment.Center);
        }
    }
}
