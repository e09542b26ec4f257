/*
 * Holds an immutable pair of first and last visible item indices, with value equality and a bounds
 * check; -1 marks an unset index.
 */
using System;

namespace DorvaLin.Core.Framework.Widget.List.Scrolling
{
	public readonly struct ScrollRange : IEquatable<ScrollRange>
	{
		public int FirstVisibleIndex { get; }

		public int LastVisibleIndex { get; }

		/// <summary>
		/// Only requires both indices to be non-negative; their order is checked by ValidateRange.
		/// </summary>
		public bool IsValid => FirstVisibleIndex > -1 && LastVisibleIndex > -1;

		public ScrollRange(int firstVisibleIndex, int lastVisibleIndex)
		{
			FirstVisibleIndex = firstVisibleIndex;
			LastVisibleIndex = lastVisibleIndex;
		}

		public bool Equals(ScrollRange other)
		{
			return FirstVisibleIndex == other.FirstVisibleIndex
				   && LastVisibleIndex == other.LastVisibleIndex;
		}

		public override bool Equals(object obj)
		{
			if (obj is ScrollRange range)
				return Equals(range);

			return false;
		}

		public override int GetHashCode()
		{
			// Multiplying by 397 before XOR keeps swapped pairs apart: (1,2) gives 397^2=399,
			// while (2,1) gives 794^1=795.
			return FirstVisibleIndex * 397 ^ LastVisibleIndex;
		}

		/// <summary>
		/// Throws when the range does not lie within a list of the given number of items.
		/// </summary>
		public void ValidateRange(int itemCount)
		{
			// A reversed range or an end past the list fails; for example, 3..5 with 5 items
			// throws because 5 >= 5.
			if (FirstVisibleIndex > LastVisibleIndex || LastVisibleIndex >= itemCount)
				throw new ArgumentOutOfRangeException(nameof(itemCount), $"Scroll range {FirstVisibleIndex}..{LastVisibleIndex} is not within {itemCount} items.");
		}

		public static readonly ScrollRange Invalid = new ScrollRange(-1, -1);
	}
}
