/*
 * Immutable four-sided thickness (left, top, right, bottom) with value equality, so instances
 * holding the same four doubles compare equal and hash alike. Zero and the one-argument
 * constructor cover the uniform cases.
 */
using System;

namespace DorvaLin.Core.Base.Resource
{
	public struct CrossThickness : IEquatable<CrossThickness>
	{
		public static readonly CrossThickness Zero = new CrossThickness(0, 0, 0, 0);

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }

		public CrossThickness(double allSides) : this(allSides, allSides, allSides, allSides)
		{
		}

		public CrossThickness(double left, double top, double right, double bottom)
        {
			this.Left = left;
			this.Top = top;
			this.Right = right;
			this.Bottom = bottom;
		}

		public bool Equals(CrossThickness other)
		{
			// double.Equals treats NaN as equal to NaN, unlike ==, so a thickness holding NaN
			// still equals itself.
			return this.Left.Equals(other.Left)
                && this.Top.Equals(other.Top)
                && this.Right.Equals(other.Right)
                && this.Bottom.Equals(other.Bottom);
		}

		public override bool Equals(object obj)
		{
			if (obj is CrossThickness) {
				var value = (CrossThickness)obj;
				return this.Equals(value);
			} else {
				return false;
			}
		}

		public override int GetHashCode()
		{
			// Multiplying by 397 before each XOR makes side order count, so (1, 2, 3, 4) and (4,
			// 3, 2, 1) usually hash differently.
			return ((this.Left.GetHashCode() * 397 ^ this.Top.GetHashCode()) * 397 ^ this.Right.GetHashCode()) * 397 ^ this.Bottom.GetHashCode();
		}
	}
}
