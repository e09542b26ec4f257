// Stand-in for NGraphics geometry (Point, Size, Rect), written from the drawing parts' callers.
using System;

namespace NGraphics
{
    public struct Point
    {
        public double X;
        public double Y;

        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return $"({X}, {Y})";
        }
    }

    public struct Size
    {
        public double Width;
        public double Height;

        /// <summary>
        /// A square of the given side.
        /// </summary>
        public Size(double size)
            : this(size, size)
        {
        }

        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public override string ToString()
        {
            return $"{Width}x{Height}";
        }
    }

    public struct Rect
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;

        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Rect(Point position, Size size)
            : this(position.X, position.Y, size.Width, size.Height)
        {
        }

        public Point Position => new Point(X, Y);

        public Size Size => new Size(Width, Height);

        public double Left => X;

        public double Top => Y;

        public double Right => X + Width;

        public double Bottom => Y + Height;

        public Point TopLeft => new Point(Left, Top);

        public Point TopRight => new Point(Right, Top);

        public Point BottomLeft => new Point(Left, Bottom);

        public Point BottomRight => new Point(Right, Bottom);

        public override string ToString()
        {
            return $"[{X}, {Y}, {Width}x{Height}]";
        }
    }
}
