// Stand-in for the Android host API: android.graphics Path (the outline kept as points), ColorFilter, PixelFormat
// values (Format), Canvas colour fill and scale, Paint colour filter; androidx.core PathInterpolatorCompat, which
// follows a path from (0,0) to (1,1) as an interpolator.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Graphics
{
    public enum Format
    {
        Opaque = -1,
        Transparent = -2,
        Translucent = -3,
    }

    [Register("android/graphics/ColorFilter", DoNotGenerateAcw = true)]
    public class ColorFilter : Java.Lang.Object
    {
    }

    // The outline as a list of points: lines are kept as they are, cubic curves as short line pieces.
    [Register("android/graphics/Path", DoNotGenerateAcw = true)]
    public partial class Path : Java.Lang.Object
    {
        /// <summary>
        /// Each cubic becomes 32 equal steps in t joined by straight lines, so an interpolator
        /// built from it is piecewise linear between those samples. Android's PathInterpolator
        /// flattens to an error tolerance instead.
        /// </summary>
        const int CurvePieces = 32;

        internal readonly List<PointF> Points = new List<PointF>();

        PointF Last => Points.Count > 0 ? Points[Points.Count - 1] : new PointF(0, 0);

        public void MoveTo(float x, float y)
        {
            Points.Add(new PointF(x, y));
        }

        public void LineTo(float x, float y)
        {
            if (Points.Count == 0)
            {
                Points.Add(new PointF(0, 0));
            }
            Points.Add(new PointF(x, y));
        }

        public void CubicTo(float x1, float y1, float x2, float y2, float x3, float y3)
        {
            var start = Last;
            if (Points.Count == 0)
            {
                Points.Add(start);
            }
            for (int i = 1; i <= CurvePieces; i++)
            {
                float t = i / (float)CurvePieces, u = 1 - t;
                Points.Add(new PointF(
                    u * u * u * start.X + 3 * u * u * t * x1 + 3 * u * t * t * x2 + t * t * t * x3,
                    u * u * u * start.Y + 3 * u * u * t * y1 + 3 * u * t * t * y2 + t * t * t * y3));
            }
        }
    }

    public partial class Canvas
    {
        /// <summary>
        /// Empty body: nothing is filled, unlike Android, which fills the whole clip with the
        /// colour.
        /// </summary>
        public void DrawColor(Color color)
        {
        }

        /// <summary>
        /// Empty body: the scale is ignored, unlike Android, which applies it to the canvas matrix
        /// for all later drawing.
        /// </summary>
        public void Scale(float sx, float sy)
        {
        }
    }

    public partial class Paint
    {
        public ColorFilter ColorFilter { get; private set; }

        public ColorFilter SetColorFilter(ColorFilter filter)
        {
            ColorFilter = filter;
            return filter;
        }
    }
}

namespace AndroidX.Core.View.Animation
{
    [Register("androidx/core/view/animation/PathInterpolatorCompat", DoNotGenerateAcw = true)]
    public static class PathInterpolatorCompat
    {
        // A cubic Bezier curve from (0,0) to (1,1) with the two control points given.
        public static Android.Views.Animations.IInterpolator Create(float controlX1, float controlY1, float controlX2, float controlY2)
        {
            var path = new Android.Graphics.Path();
            path.MoveTo(0, 0);
            path.CubicTo(controlX1, controlY1, controlX2, controlY2, 1f, 1f);
            return Create(path);
        }

        // The path must run from (0,0) to (1,1) with x never going back, as on Android.
        public static Android.Views.Animations.IInterpolator Create(Android.Graphics.Path path)
        {
            var points = path.Points.ToArray();
            if (points.Length < 2 || points[0].X != 0 || points[0].Y != 0 || points[points.Length - 1].X != 1 || points[points.Length - 1].Y != 1)
            {
                throw new Java.Lang.IllegalArgumentException("The Path must start at (0,0) and end at (1,1)");
            }
            for (int i = 1; i < points.Length; i++)
            {
                if (points[i].X < points[i - 1].X)
                {
                    throw new Java.Lang.IllegalArgumentException("The Path cannot loop back on itself.");
                }
            }
            return new PathInterpolator(points);
        }

        sealed class PathInterpolator : Java.Lang.Object, Android.Views.Animations.IInterpolator
        {
            readonly Android.Graphics.PointF[] _points;

            public PathInterpolator(Android.Graphics.PointF[] points)
            {
                _points = points;
            }

            public float GetInterpolation(float input)
            {
                if (input <= 0)
                {
                    return 0;
                }
                if (input >= 1)
                {
                    return 1;
                }
                int i = 1;
                while (_points[i].X < input)
                {
                    i++;
                }
                var a = _points[i - 1];
                var b = _points[i];
                float span = b.X - a.X;
                return span <= 0 ? b.Y : a.Y + (input - a.X) / span * (b.Y - a.Y);
            }
        }
    }
}
