/*
 * Models a path as a start point plus an ordered list of segments, each either a straight line to
 * an end point or an arc given by center, radius, start angle and sweep angle. FromPoints turns a
 * point list into a closed polyline: the first point becomes Start and each later point becomes a
 * line segment. Close only sets the flag and adds no segment back to Start.
 */
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.Framework.Common.Geometry
{
	public class CrossPath
	{
		public static CrossPath FromPoints(params CrossPoint[] points)
		{
			// The cast selects the list overload; without it the array would bind back to this
			// params overload and recurse forever.
			return FromPoints((IReadOnlyList<CrossPoint>) points);
		}

		public static CrossPath FromPoints(IReadOnlyList<CrossPoint> points)
		{
			// Null or empty input gives null rather than an empty path.
			if (points == null || !points.Any())
			{
				return null;
			}
			var path = new CrossPath(points[0]);
			// A single point yields a closed path with zero segments.
			for (var i = 1; i < points.Count; i++)
			{
				path.LineTo(points[i]);
			}
			path.Close();
			return path;
		}

		private readonly List<CrossPathSegment> _segments = new List<CrossPathSegment>();

		public CrossPath(CrossPoint start)
		{
			Start = start;
		}

		public CrossPoint Start { get; }

		public IReadOnlyList<CrossPathSegment> Segments => _segments;

		public bool Closed { get; private set; }

		public void LineTo(CrossPoint end)
		{
			_segments.Add(new CrossPathLineSegment(end));
		}

		public void ArcTo(CrossPoint center, double radius, double startAngle, double sweepAngle)
		{
			// Angles are stored as given, with no unit conversion or normalisation.
			_segments.Add(new CrossPathArcSegment(center, radius, startAngle, sweepAngle));
		}

		public void Close()
		{
			Closed = true;
		}

		public abstract class CrossPathSegment
		{
			protected CrossPathSegment()
			{
			}
		}

		public class CrossPathLineSegment: CrossPathSegment
		{
			public CrossPathLineSegment(CrossPoint end)
			{
				End = end;
			}

			public CrossPoint End { get; }
		}

		public class CrossPathArcSegment: CrossPathSegment
		{
			public CrossPathArcSegment(
				CrossPoint center,
				double radius,
				double startAngle,
				double sweepAngle)
			{
				Center = center;
				Radius = radius;
				StartAngle = startAngle;
				SweepAngle = sweepAngle;
			}

			public CrossPoint Center { get; }
			public double Radius { get; }
			public double StartAngle { get; }
			public double SweepAngle { get; }
		}
	}
}
