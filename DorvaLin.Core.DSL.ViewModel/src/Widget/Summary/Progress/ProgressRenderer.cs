/*
 * Draws a circular progress ring with a percentage label, or a word-wrapped no-data message when
 * there is no value and the configuration asks for one. CreateBindings binds the renderer's
 * properties to ScriptedProgressViewModel. Their setters then request either a new layout or only
 * a redraw. Measure must run before Draw: it stores the occupied rect in _progressRect and, for
 * the ring, the radius and thickness that DrawProgress reads. A null Configuration falls back to
 * one shared default instance.
 */
using System;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary.Progress
{
    /// <summary>
    /// Renders the scripted progress.
    /// </summary>
    public class ProgressRenderer : ViewRendererBase, IBindableRenderer
    {
        /// <summary>
        /// Upper bound for the ring's width when the configuration sets no FixedWidth; a smaller
        /// available width still lowers it.
        /// </summary>
        private const int MAX_WIDTH = 290;

        /// <summary>
        /// Bounds for the ring thickness, which is otherwise 7% of the ring height; see
        /// CalculateCircleThickness.
        /// </summary>
        private const int PROGRESS_CIRCLE_MIN_THICKNESS = 3;

        private const int PROGRESS_CIRCLE_MAX_THICKNESS = 30;

        /// <summary>
        /// Font size of the no-data message, used both when measuring and when drawing it so the
        /// two agree.
        /// </summary>
        private const int EMPTY_MESSAGE_TEXT_SIZE = 16;

        /// <summary>
        /// Space above the no-data message: Measure adds it to the text height and DrawEmptyMessage
        /// shifts the text down by it.
        /// </summary>
        private const int EMPTY_MESSAGE_PADDING_TOP = 20;

        /// <summary>
        /// The no-data area is never measured shorter than this, however small the text is.
        /// </summary>
        private const int EMPTY_MESSAGE_MIN_HEIGHT = 100;

        private static readonly ProgressConfiguration DefaultConfiguration = new ProgressConfiguration();

        /// <summary>
        /// The rect occupied by the progress bar.
        /// </summary>
        private CrossRect _progressRect;

        private int? _progress;
        private string _formattedProgress;
        /// <summary>
        /// Set by MeasureProgress and read by DrawProgress, so drawing uses the ring geometry from
        /// the latest measure pass.
        /// </summary>
        private double _circleRadius;
        private double _circleThickness;
        /// <summary>
        /// Cached label font size; null means ScaleFont runs on the next draw. Only the
        /// FormattedProgress setter clears it.
        /// </summary>
        private double? _progressFontSize;
        private Color _circleColor;
        private ProgressConfiguration _configuration;

        /// <summary>
        /// The absolute progress value.
        /// </summary>
        public int? Progress
        {
            get { return _progress; }
            set
            {
                // Nullable comparison: two nulls count as equal, so assigning null again causes no
                // invalidation.
                if (_progress == value)
                {
                    return;
                }

                // Invalidating the size might cause the overall layout to be recalculated which might result in
                // performance issues. Hence, only invalidate the size if the widget is switched between displaying
                // real progress/empty message.
                var invalidateSize = _progress.HasValue != value.HasValue;

                _progress = value;

                if (invalidateSize)
                {
                    InvalidateSize();
                }
                else
                {
                    InvalidateDrawing();
                }
            }
        }

        /// <summary>
        /// The progress according to the configured formatting.
        /// </summary>
        public string FormattedProgress
        {
            get { return _formattedProgress; }
            set
            {
                if (_formattedProgress == value)
                {
                    return;
                }

                _formattedProgress = value;
                _progressFontSize = null; // Ensure we recalculate the font size!
                InvalidateDrawing();
            }
        }

        /// <summary>
        /// The ring color.
        /// </summary>
        public Color CircleColor
        {
            get { return _circleColor; }
            set
            {
                // There is no equality check here, so every assignment, even of the same color,
                // triggers a redraw.
                _circleColor = value;
                InvalidateDrawing();
            }
        }

        /// <summary>
        /// The configuration of the progress bar.
        /// </summary>
        public ProgressConfiguration Configuration
        {
            get { return _configuration; }
            set
            {
                // The configuration drives width, height, centering and the empty message, so a
                // change needs a new measure rather than only a redraw.
                _configuration = value;
                InvalidateSize();
            }
        }

        /// <summary>
        /// Every read of the configuration goes through here, so a renderer without a bound
        /// configuration still has width limits, centering and a background color.
        /// </summary>
        private ProgressConfiguration EffectiveConfiguration => Configuration ?? DefaultConfiguration;

        /// <summary>
        /// The width of the content to be drawn.
        /// </summary>
        public double Width => _progressRect.Width;

        /// <summary>
        /// The height of the content to be drawn.
        /// </summary>
        public double Height => _progressRect.Height;

        /// <summary>
        /// The color of the renderers background.
        /// </summary>
        public override Color BackgroundColor => EffectiveConfiguration.BackgroundColor;

        /// <summary>
        /// Matches the case in which Measure returns an empty size for a specified width: no
        /// progress value and no empty message configured.
        /// </summary>
        public bool IsEmpty() => !Progress.HasValue && !EffectiveConfiguration.DisplayEmptyMessage;

        /// <summary>
        /// Each renderer property follows the view model property with the same role. The renderer
        /// setters then choose between relayout and redraw.
        /// </summary>
        public void CreateBindings(IRendererBindingFactory bindingFactory)
        {
            var bindingSet = bindingFactory.CreateBindingSet<ProgressRenderer, ScriptedProgressViewModel>();
            bindingSet.Bind(renderer => renderer.Progress,
                            vm => vm.Progress);
            bindingSet.Bind(renderer => renderer.FormattedProgress,
                            vm => vm.FormattedProgress);
            bindingSet.Bind(renderer => renderer.CircleColor,
                            vm => vm.Color);
            bindingSet.Bind(renderer => renderer.Configuration,
                            vm => vm.Configuration);
            bindingSet.Apply();
        }

        public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
        {
            // Without a width constraint there is nothing to size the ring or the message against,
            // so nothing is shown.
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
            
            if (!EffectiveConfiguration.DisplayEmptyMessage)
            {
                _progressRect = new CrossRect(0, 0, 0, 0);
                return CrossSize.Empty;
            }

            // Only the text height is used. The message rect always spans the full available
            // width, so DrawEmptyMessage can center and wrap within it.
            var textSize = measuringCanvas.MeasureText(Base.Resource.Strings.Strings.NoDataRecordsAvailableMessage,
                                                       CrossFont.Create(EMPTY_MESSAGE_TEXT_SIZE,
                                                                        CrossFontStyle.LightItalic));
            // The height is the text height plus the top padding, but at least 100; a 19-unit line
            // gives max(39, 100) = 100.
            _progressRect = new CrossRect(CrossPoint.Origin,
                                          new CrossSize(sizeSpec.WidthSpec.Dimension,
                                                        Math.Max(textSize.Height + EMPTY_MESSAGE_PADDING_TOP, EMPTY_MESSAGE_MIN_HEIGHT)));
            return _progressRect.Size;
        }

        public override void Draw(ICrossCanvas canvas)
        {
            // IMPLEMENTATION NOTE: Unfortunately, there appears to be a bug in CorePlot that skews the drawn arcs
            // thus producing a "lense" effect in the corners of the arcs, which becomes most apparent when using very
            // light circle colors or transparency on the circle colors. Hence, we are using DrawPath instead which
            // does not appear to suffer from the CorePlot "lense" effect.
            if (Progress.HasValue)
            {
                DrawProgress(canvas, Progress.Value);
            }
            else if (EffectiveConfiguration.DisplayEmptyMessage)
            {
                DrawEmptyMessage(canvas);
            }
        }

        private CrossRect MeasureProgress(CrossSizeSpec sizeSpec)
        {
            // Repeats Measure's guards so this method also yields an empty rect if it is called in
            // either of those states.
            if (sizeSpec.WidthSpec.Unspecified || !Progress.HasValue)
            {
                return new CrossRect(0, 0, 0, 0);
            }

            var effectiveConfiguration = EffectiveConfiguration;

            // Example: with 400 available, no FixedWidth and no MaxHeight, width = min(290, 400) =
            // 290 and height = 290. The radius is then 145, the thickness 290 × 0.07 = 20.3, and
            // the rect is 290 square.
            var width = Math.Min(effectiveConfiguration.FixedWidth ?? MAX_WIDTH, sizeSpec.WidthSpec.Dimension);
            var height = effectiveConfiguration.MaxHeight != null ? Math.Min(effectiveConfiguration.MaxHeight.Value, width) : width;
            _circleRadius = height / 2;
            _circleThickness = CalculateCircleThickness(height);
            // Centering uses the height because the rect is as wide as it is high; in the example
            // above the ring starts at x = (400 − 290) / 2 = 55.
            var origin = effectiveConfiguration.CenterHorizontal
                ? new CrossPoint((sizeSpec.WidthSpec.Dimension - height) / 2, 0)
                : CrossPoint.Origin;
            var size = new CrossSize(2 * _circleRadius, 2 * _circleRadius);
            return new CrossRect(origin, size);
        }

        private double CalculateCircleThickness(double circleWidth)
        {
            // Thickness is 7% of the height, clamped: below about 43 units it stays at 3, and
            // above about 429 it stays at 30.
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

        private double ScaleFont(ICrossMeasuringCanvas measuringCanvas, double circleRadius, string text)
        {
            // The label is fitted so that its measured width does not exceed the radius, i.e. half
            // the ring's width.
            double initialTextSize = circleRadius;
            double textSizeRatio = 100.0 / 290.0;
            // The starting size is kept between 100 and 200; for radius 145 the ratio gives 50,
            // which is raised to 100.
            double fontSize = Math.Max(100, Math.Min(200, initialTextSize * textSizeRatio));
            var textSize = measuringCanvas.MeasureText(text, CrossFont.Create(fontSize, CrossFontStyle.Regular));

            // At most three shrink steps. Each scales the font by radius / measured width: a
            // 290-wide label at size 100 with radius 145 becomes size 50, and is then remeasured.
            for (int i = 3; textSize.Width > initialTextSize && i > 0; i--)
            {
                fontSize *= initialTextSize / textSize.Width;
                textSize = measuringCanvas.MeasureText(text, CrossFont.Create(fontSize, CrossFontStyle.Regular));
            }

            // The result never goes below 10, even if the label is still too wide after three
            // steps.
            return Math.Max(fontSize, 10);
        }

        private void DrawProgress(ICrossCanvas canvas, int progress)
        {
            // The ring's top is at y = 0, so the center sits one radius below it and one radius to
            // the right of the rect's left edge.
            var circleCenter = new CrossPoint(_progressRect.Left + _circleRadius, _circleRadius);

            // First a full disc in the inactive color, starting at the top of the circle.
            var inactiveArc = new CrossPath(new CrossPoint(_progressRect.Left + _circleRadius, 0));
            inactiveArc.ArcTo(circleCenter, _circleRadius, -Math.PI/2, 2*Math.PI);
            canvas.DrawPath(inactiveArc, CrossPen.Clear, CrossBrush.CreateSolid(Colors.ProgressWidgetInactiveArcColor));

            // The active part is a slice sweeping progress percent of a full turn from the top; 25
            // gives π/2, a quarter turn.
            var sweepAngle = 2 * Math.PI * (progress/100.0);
            var activeArc = new CrossPath(circleCenter);
            activeArc.LineTo(new CrossPoint(_progressRect.Left + _circleRadius, 0));
            activeArc.ArcTo(circleCenter, _circleRadius, -Math.PI/2, sweepAngle);
            // Closing back to the center makes the slice a filled wedge; the inner disc drawn next
            // hides its inner part.
            activeArc.Close();
            canvas.DrawPath(activeArc, CrossPen.Clear, CrossBrush.CreateSolid(CircleColor));

            // Drawn last so this background-colored disc, with radius minus thickness, covers the
            // middle of both earlier shapes and leaves only a ring of the computed thickness.
            var innerCircle = new CrossPath(new CrossPoint(_progressRect.Left + _circleRadius, 0));
            innerCircle.ArcTo(circleCenter, _circleRadius - _circleThickness, -Math.PI/2, 2*Math.PI);
            canvas.DrawPath(innerCircle, CrossPen.Clear, CrossBrush.CreateSolid(EffectiveConfiguration.BackgroundColor));

            // Calculate the bounding box for the text
            var textBoundingBox = circleCenter.RectFromCenter(new CrossSize(2 * _circleRadius, 2 * _circleRadius));

            // Scale the font to make sure it fits into the circle
            if (_progressFontSize == null)
                _progressFontSize = ScaleFont(canvas, _circleRadius, FormattedProgress);

            // The label is centered in the square around the ring and drawn at the cached size.
            canvas.DrawText(FormattedProgress, textBoundingBox, CrossFont.Create(_progressFontSize.Value, CrossFontStyle.LightItalic), Colors.ProgressWidgetValueColor,
                            CrossTextHorizontalAlignment.Center, CrossTextVerticalAlignment.Middle, CrossTextOptions.None);
        }

        private void DrawEmptyMessage(ICrossCanvas canvas)
        {
            // Shifts the full measured rect down by the same padding that Measure added to the
            // height.
            var noRecordsFoundRect = _progressRect.Offset(0, EMPTY_MESSAGE_PADDING_TOP);
            canvas.DrawText(Base.Resource.Strings.Strings.NoDataRecordsAvailableMessage, noRecordsFoundRect, CrossFont.Create(EMPTY_MESSAGE_TEXT_SIZE, CrossFontStyle.LightItalic),
                            Colors.ProgressWidgetEmptyMessageColor, CrossTextHorizontalAlignment.Center, CrossTextVerticalAlignment.Top,
                            CrossTextOptions.WordWrap);
        }
    }
}
