/*
 * Immutable 2D point with double coordinates, value equality, and helpers that return shifted
 * points or a rectangle centred on the point.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Geometry
{
	public readonly struct CrossPoint : IEquatable<CrossPoint>
	{
		public static CrossPoint Origin { get; } = new CrossPoint(0, 0);

		public CrossPoint(double x, double y)
		{
			X = x;
			Y = y;
		}

		public double X { get; }

		public double Y { get; }

		public CrossPoint Offset(double offset)
		{
			return Offset(offset, offset);
		}

		public CrossPoint Offset(double xOffset, double yOffset)
		{
			return new CrossPoint(X + xOffset, Y + yOffset);
		}

		public CrossRect RectFromCenter(CrossSize size)
		{
			// Shifts by half the size so the point lands in the middle, e.g. (10,10) with size 4x2
			// passes (8,9) to CrossRect.
			return new CrossRect(Offset(-size.Width / 2, -size.Height / 2), size);
		}

		public override string ToString()
		{
			return $"({X},{Y})";
		}

		public bool Equals(CrossPoint other)
		{
			// double.Equals treats NaN as equal to NaN, unlike ==.
			return X.Equals(other.X) && Y.Equals(other.Y);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}
			return obj is CrossPoint && Equals((CrossPoint) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// The 397 multiplier keeps swapped coordinates such as (1,2) and (2,1) from
				// hashing alike.
				return (X.GetHashCode() * 397) ^ Y.GetHashCode();
			}
		}
	}
}
