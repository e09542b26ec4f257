/*
 * Converts the cross-platform geometry types (points, sizes, rectangles, thicknesses, dimension
 * specs) to Android pixel-based types and back. Each conversion goes through four private helpers
 * that call the context's ConvertPointsToPixels or ConvertPixelsToPoints, so the context decides
 * the factor. Positions convert as they are, while dimensions going to native are clamped at 0
 * first, so a negative width becomes 0 pixels. Measure specs are translated between Android's
 * packed mode-plus-size integers and CrossDimensionSpec.
 */
using Android.Content;
using Android.Views;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using Insets = Android.Graphics.Insets;
using Point = Android.Graphics.Point;
using Rect = Android.Graphics.Rect;
using MeasureSpec = Android.Views.View.MeasureSpec;

namespace DorvaLin.Android.Core.Util
{
    public static class GraphicsPrimitiveExtensions
    {
        public static Point ToNativePoint(this CrossPoint crossPoint, Context context)
        {
            return new Point(ToNativePosition(crossPoint.X, context), ToNativePosition(crossPoint.Y, context));
        }

        /// <summary>
        /// Returns this namespace's Size class, not an Android type.
        /// </summary>
        public static Size ToNativeSize(this CrossSize crossSize, Context context)
        {
            return new Size(ToNativeDimension(crossSize.Width, context), ToNativeDimension(crossSize.Height, context));
        }

        public static int ToNativeDimension(this CrossDimension dimension, Context context)
        {
            return ToNativeDimension(dimension.Value, context);
        }

        public static int ToNativeDimensionSpec(this CrossDimensionSpec dimensionSpec, Context context)
        {
            // An unspecified spec carries no size, so 0 is packed with the Unspecified mode.
            if (dimensionSpec.Unspecified)
            {
                return MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            }

            return MeasureSpec.MakeMeasureSpec(
                ToNativeDimension(dimensionSpec.Dimension, context),
                dimensionSpec.IsAtMost ? MeasureSpecMode.AtMost : MeasureSpecMode.Exactly);
        }

        public static Rect ToNativeRect(this CrossRect crossRect, Context context)
        {
            var left = ToNativePosition(crossRect.Left, context);
            var top = ToNativePosition(crossRect.Top, context);
            // Android rectangles store right and bottom edges, so they are computed as left +
            // width and top + height after each part is converted separately.
            return new Rect(left, top, left + ToNativeDimension(crossRect.Width, context), top + ToNativeDimension(crossRect.Height, context));
        }

        public static CrossPoint ToCrossPoint(this Point point, Context context)
        {
            return new CrossPoint(ToCrossPosition(point.X, context), ToCrossPosition(point.Y, context));
        }

        public static CrossSize ToCrossSize(this Size size, Context context)
        {
            return new CrossSize(ToCrossDimensionValue(size.Width, context), ToCrossDimensionValue(size.Height, context));
        }

        /// <summary>
        /// Extension on a plain pixel int; no clamping happens in this direction.
        /// </summary>
        public static CrossDimension ToCrossDimension(this int dimension, Context context)
        {
            return new CrossDimension(ToCrossDimensionValue(dimension, context));
        }

        /// <summary>
        /// Not an extension method; it unpacks an Android measure spec. forceAtMost turns an exact
        /// constraint into an upper bound, so Exactly 300 px becomes AtMost 300 px; any mode other
        /// than AtMost or Exactly yields an unspecified spec and drops the size.
        /// </summary>
        public static CrossDimensionSpec ToCrossDimensionSpec(int dimensionSpec, Context context, bool forceAtMost = false)
        {
            var measureSpecMode = MeasureSpec.GetMode(dimensionSpec);
            if (forceAtMost && measureSpecMode == MeasureSpecMode.Exactly)
            {
                measureSpecMode = MeasureSpecMode.AtMost;
            }

            switch (measureSpecMode)
            {
                case MeasureSpecMode.AtMost:
                    return CrossDimensionSpec.CreateAtMost(ToCrossDimensionFromDimensionSpec(dimensionSpec, context));
                case MeasureSpecMode.Exactly:
                    return CrossDimensionSpec.CreateExact(ToCrossDimensionFromDimensionSpec(dimensionSpec, context));
                default:
                    return CrossDimensionSpec.CreateUnspecified();
            }
        }

        private static double ToCrossDimensionFromDimensionSpec(int dimensionSpec, Context context)
        {
            return ToCrossDimensionValue(MeasureSpec.GetSize(dimensionSpec), context);
        }

        public static CrossRect ToCrossRect(this Rect rect, Context context)
        {
            // Width and height come from the Android rectangle as right minus left and bottom
            // minus top.
            return new CrossRect(ToCrossPosition(rect.Left, context), ToCrossPosition(rect.Top, context), ToCrossDimensionValue(rect.Width(), context), ToCrossDimensionValue(rect.Height(), context));
        }

        private static int ToNativePosition(double position, Context context)
        {
            return context.ConvertPointsToPixels(position);
        }

        /// <summary>
        /// Negative dimensions are clamped to 0 before conversion; positions are not.
        /// </summary>
        private static int ToNativeDimension(double dimension, Context context)
        {
            return context.ConvertPointsToPixels(System.Math.Max(0, dimension));
        }

        private static double ToCrossPosition(int position, Context context)
        {
            return context.ConvertPixelsToPoints(position);
        }

        private static double ToCrossDimensionValue(int dimension, Context context)
        {
            return context.ConvertPixelsToPoints(dimension);
        }

        /// <summary>
        /// Insets.Of takes left, top, right, bottom; each side is clamped at 0 like any dimension.
        /// </summary>
        public static Insets ToNativeThickness(this CrossThickness crossThickness, Context context)
        {
            return Insets.Of(ToNativeDimension(crossThickness.Left, context), ToNativeDimension(crossThickness.Top, context), ToNativeDimension(crossThickness.Right, context), ToNativeDimension(crossThickness.Bottom, context));
        }

        public static CrossThickness ToCrossThickness(this Insets thickness, Context context)
        {
            return new CrossThickness(ToCrossDimensionValue(thickness.Left, context), ToCrossDimensionValue(thickness.Top, context), ToCrossDimensionValue(thickness.Right, context), ToCrossDimensionValue(thickness.Bottom, context));
        }
    }
}
