// Stand-in for NGraphics fonts, pens, brushes, paths and text metrics, written from the drawing parts' callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NGraphics
{
    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }

    public class Font
    {
        public Font(string name, double size)
        {
            Name = name;
            Size = size;
        }

        public string Name { get; set; }

        public double Size { get; set; }
    }

    public class Pen
    {
        public Pen(Color color, double width = 1.0)
        {
            Color = color;
            Width = width;
        }

        public Color Color { get; }

        public double Width { get; }
    }

    public abstract class Brush
    {
    }

    public class SolidBrush : Brush
    {
        public SolidBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public abstract class PathOp
    {
        protected PathOp(Point point)
        {
            Point = point;
        }

        public Point Point { get; }
    }

    public class MoveTo : PathOp
    {
        public MoveTo(Point point)
            : base(point)
        {
        }
    }

    public class LineTo : PathOp
    {
        public LineTo(Point point)
            : base(point)
        {
        }
    }

    public class Path
    {
        private readonly List<PathOp> _operations;

        public Path(IEnumerable<PathOp> operations)
        {
            _operations = operations.ToList();
        }

        /// <summary>
        /// Even-odd test of the point against the outline of the path's points (a ray cast to the
        /// right counts the edges it crosses).
        /// </summary>
        public bool Contains(Point point)
        {
            var points = _operations.Select(operation => operation.Point).ToList();
            var inside = false;
            for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
            {
                var a = points[i];
                var b = points[j];
                if ((a.Y > point.Y) != (b.Y > point.Y) &&
                    point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }

    public struct TextMetrics
    {
        public TextMetrics(double width, double height)
        {
            Size = new Size(width, height);
        }

        public Size Size { get; }

        public double Width => Size.Width;

        public double Height => Size.Height;
    }

    public interface IImage
    {
    }

    public interface IPlatform
    {
        IImage LoadImage(System.IO.Stream stream);
    }
}
