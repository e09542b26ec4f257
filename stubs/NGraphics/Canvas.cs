// Stand-in for the NGraphics canvas: ICanvas and a Canvas that records what is drawn and measures text; it renders nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NGraphics
{
    public interface ICanvas
    {
        void DrawText(string text, Rect frame, Font font, TextAlignment alignment, Pen pen, Brush brush);

        TextMetrics MeasureText(string text, Font font);

        void DrawLine(Point start, Point end, Color color, double width = 1.0);

        void FillRectangle(Rect rectangle, Color color);

        void DrawRectangle(Point position, Size size, Pen pen, Brush brush);

        void FillPath(IEnumerable<PathOp> operations, Color color);

        void DrawPath(IEnumerable<PathOp> operations, Pen pen, Brush brush);

        void FillEllipse(Point position, Size size, Color color);

        void DrawImage(IImage image, double x, double y, double width, double height);
    }

    public enum DrawnElementKind
    {
        Text,
        Line,
        Rectangle,
        Path,
        Ellipse,
        Image
    }

    /// <summary>
    /// One recorded drawing call, in canvas coordinates after scaling.
    /// </summary>
    public class DrawnElement
    {
        public DrawnElementKind Kind { get; set; }

        public Rect Bounds { get; set; }

        public IReadOnlyList<Point> Points { get; set; }

        public Color Color { get; set; }

        public string Text { get; set; }
    }

    /// <summary>
    /// Records every drawing call as a <see cref="DrawnElement"/> and measures text from per-glyph
    /// advance widths relative to the font size.
    /// </summary>
    public class Canvas : ICanvas
    {
        private const double LINE_HEIGHT_RATIO = 1.2;

        private readonly List<DrawnElement> _elements = new List<DrawnElement>();

        public IReadOnlyList<DrawnElement> Elements => _elements;

        public double ScaleFactor { get; set; } = 1.0;

        public virtual void DrawText(string text, Rect frame, Font font, TextAlignment alignment, Pen pen, Brush brush)
        {
            Record(DrawnElementKind.Text, frame, ColorOf(pen, brush), text);
        }

        /// <summary>
        /// The size is estimated from fixed per-glyph fractions of the font size rather than
        /// measured from a real font as NGraphics platform canvases do. For example "Hi" at size 10
        /// gives 0.65 + 0.3 = 0.95, so a width of 9.5, and its one line gives a height of 12.
        /// </summary>
        public virtual TextMetrics MeasureText(string text, Font font)
        {
            var lines = (text ?? string.Empty).Split('\n');
            var width = lines.Max(line => line.Sum(c => GlyphAdvance(c))) * font.Size;
            var height = lines.Length * font.Size * LINE_HEIGHT_RATIO;
            return new TextMetrics(width, height);
        }

        /// <summary>
        /// The line width is dropped, so recorded lines keep no thickness.
        /// </summary>
        public virtual void DrawLine(Point start, Point end, Color color, double width = 1.0)
        {
            Record(DrawnElementKind.Line, BoundsOf(new[] { start, end }), color, null, new[] { start, end });
        }

        public virtual void FillRectangle(Rect rectangle, Color color)
        {
            Record(DrawnElementKind.Rectangle, rectangle, color);
        }

        public virtual void DrawRectangle(Point position, Size size, Pen pen, Brush brush)
        {
            Record(DrawnElementKind.Rectangle, new Rect(position, size), ColorOf(pen, brush));
        }

        public virtual void FillPath(IEnumerable<PathOp> operations, Color color)
        {
            var points = operations.Select(operation => operation.Point).ToArray();
            Record(DrawnElementKind.Path, BoundsOf(points), color, null, points);
        }

        public virtual void DrawPath(IEnumerable<PathOp> operations, Pen pen, Brush brush)
        {
            var points = operations.Select(operation => operation.Point).ToArray();
            Record(DrawnElementKind.Path, BoundsOf(points), ColorOf(pen, brush), null, points);
        }

        public virtual void FillEllipse(Point position, Size size, Color color)
        {
            Record(DrawnElementKind.Ellipse, new Rect(position, size), color);
        }

        public virtual void DrawImage(IImage image, double x, double y, double width, double height)
        {
            Record(DrawnElementKind.Image, new Rect(x, y, width, height), Colors.Clear);
        }

        private void Record(DrawnElementKind kind, Rect bounds, Color color, string text = null, IReadOnlyList<Point> points = null)
        {
            var scale = ScaleFactor;
            _elements.Add(new DrawnElement
            {
                Kind = kind,
                Bounds = new Rect(bounds.X * scale, bounds.Y * scale, bounds.Width * scale, bounds.Height * scale),
                Points = (points ?? new Point[0]).Select(point => new Point(point.X * scale, point.Y * scale)).ToList(),
                Color = color,
                Text = text
            });
        }

        private static Color ColorOf(Pen pen, Brush brush)
        {
            // A fill wins over the outline; with neither the element is recorded as clear.
            if (brush is SolidBrush solidBrush)
                return solidBrush.Color;
            return pen?.Color ?? Colors.Clear;
        }

        private static Rect BoundsOf(IReadOnlyList<Point> points)
        {
            if (points.Count == 0)
                return new Rect();
            var left = points.Min(point => point.X);
            var top = points.Min(point => point.Y);
            return new Rect(left, top, points.Max(point => point.X) - left, points.Max(point => point.Y) - top);
        }

        /// <summary>
        /// Advance width of one glyph as a fraction of the font size.
        /// </summary>
        private static double GlyphAdvance(char c)
        {
            if (c == ' ')
                return 0.28;
            if ("il.,:;|!'`ijtfI".IndexOf(c) >= 0)
                return 0.3;
            if ("mwMW@".IndexOf(c) >= 0)
                return 0.85;
            if (char.IsDigit(c))
                return 0.55;
            if (char.IsUpper(c))
                return 0.65;
            return 0.5;
        }
    }

    public static class CanvasEx
    {
        /// <summary>
        /// Scales everything drawn afterwards on a recording canvas by the given factor.
        /// </summary>
        public static void Scale(this ICanvas canvas, double scale)
        {
            // Any other ICanvas is left unscaled, whereas NGraphics applies a scale transform. On
            // the recording canvas the factor multiplies, so Scale(2) twice records later
            // coordinates four times larger.
            if (canvas is Canvas recordingCanvas)
                recordingCanvas.ScaleFactor *= scale;
        }
    }
}
