/*
 * Evaluates one filter comparison between two values. Null operands are settled first by fixed
 * truth tables. Otherwise, equality ignores case for strings, ordering uses the left value's
 * IComparable, and Like applies SQL-style '%' patterns. An operator that no case handles throws
 * ArgumentException only when both values are non-null; the null branches return false for it.
 */
using System;

namespace LorleRix.DomainEntity.Query
{
	public static class FilterValueComparer
	{
		// ReSharper disable SpecifyStringComparison
		public static bool Compare(object leftValue, ComparisonOperator comparisonOperator, object rightValue)
		{
			// Two nulls count as equal, so Equal, LessThanOrEqual, GreaterThanOrEqual and
			// NotLikeOrNull are true and every other operator is false.
			if (leftValue == null && rightValue == null)
			{
				switch (comparisonOperator)
				{
					case ComparisonOperator.Equal:
						return true;
					case ComparisonOperator.NotEqual:
						return false;
					case ComparisonOperator.LessThan:
						return false;
					case ComparisonOperator.LessThanOrEqual:
						return true;
					case ComparisonOperator.GreaterThan:
						return false;
					case ComparisonOperator.GreaterThanOrEqual:
						return true;
					case ComparisonOperator.Like:
						return false;
					case ComparisonOperator.NotLike:
						return false;
					case ComparisonOperator.NotLikeOrNull:
						return true;
					default:
						return false;
				}
			}
			else if (leftValue == null || rightValue == null)
			{
				// With exactly one null, only NotEqual is true, plus NotLikeOrNull when the null
				// is on the left; every ordering and Like test fails.
				switch (comparisonOperator)
				{
					case ComparisonOperator.Equal:
						return false;
					case ComparisonOperator.NotEqual:
						return true;
					case ComparisonOperator.LessThan:
						return false;
					case ComparisonOperator.LessThanOrEqual:
						return false;
					case ComparisonOperator.GreaterThan:
						return false;
					case ComparisonOperator.GreaterThanOrEqual:
						return false;
					case ComparisonOperator.Like:
						return false;
					case ComparisonOperator.NotLike:
						return false;
					case ComparisonOperator.NotLikeOrNull:
						return leftValue == null;
					default:
						return false;
				}
			}
			else
			{
				// Ordering needs the left value to implement IComparable; if it does not, every
				// ordering operator returns false. An exception from CompareTo is not caught here.
				var comparable = leftValue as IComparable;
				switch (comparisonOperator)
				{
					case ComparisonOperator.Equal:
						return CompareEquality(leftValue, rightValue);
					case ComparisonOperator.NotEqual:
						return !CompareEquality(leftValue, rightValue);
					case ComparisonOperator.LessThan:
						return comparable != null && comparable.CompareTo(rightValue) < 0;
					case ComparisonOperator.LessThanOrEqual:
						return comparable != null && comparable.CompareTo(rightValue) <= 0;
					case ComparisonOperator.GreaterThan:
						return comparable != null && comparable.CompareTo(rightValue) > 0;
					case ComparisonOperator.GreaterThanOrEqual:
						return comparable != null && comparable.CompareTo(rightValue) >= 0;
					case ComparisonOperator.Like:
						return CompareLikeness(leftValue, rightValue);
					case ComparisonOperator.NotLike:
					case ComparisonOperator.NotLikeOrNull:
						return !CompareLikeness(leftValue, rightValue);
				}
			}
			throw new ArgumentException("Operator is missing or invalid!");
		}

		private static bool CompareEquality(object leftValue, object rightValue)
		{
			var leftString = leftValue as string;
			if (leftString != null)
			{
				var rightString = rightValue as string;
				if (rightString != null)
				{
					return leftString.Equals(rightString, StringComparison.OrdinalIgnoreCase);
				}
			}

			var leftStringForGuid = leftValue as string;
			if (leftStringForGuid != null)
			{
				// A left string matches a right GUID by comparing it with the GUID's ToString
				// text, ignoring case.
				var rightGuid = rightValue as GUID;
				if (rightGuid != null)
				{
					return leftStringForGuid.Equals(rightGuid.ToString(), StringComparison.OrdinalIgnoreCase);
				}
			}
			
			// Every other pairing falls back to object.Equals, including a GUID on the left with a
			// string on the right, so 1 and 1L are unequal.
			return leftValue.Equals(rightValue);
		}

		private static bool CompareLikeness(object leftValue, object rightValue)
		{
			// Both values are cast to string, so a non-string operand throws InvalidCastException.
			var leftString = (string)leftValue;
			var rightString = (string)rightValue;
			// A pattern without '%' needs the whole value to match, ignoring case.
			if (!rightString.Contains("%"))
			{
				return string.Equals(leftString, rightString, StringComparison.OrdinalIgnoreCase);
			}
			// "%ab%" keeps "ab" and matches any value that contains it, and "%%" leaves an empty
			// segment that matches everything. The length check keeps a lone "%" out of this
			// branch.
			if (rightString.Length > 1 && rightString.StartsWith("%", StringComparison.Ordinal) && rightString.EndsWith("%", StringComparison.Ordinal))
			{
				var segmentValue = rightString.Substring(1, rightString.Length - 2);
				return leftString.IndexOf(segmentValue, StringComparison.OrdinalIgnoreCase) >= 0;
			}
			if (rightString.StartsWith("%", StringComparison.Ordinal))
			{
				var segmentValue = rightString.Substring(1, rightString.Length - 1);
				// "%ab" matches values ending in "ab", and a lone "%" leaves an empty segment that
				// matches every value.
				return leftString.EndsWith(segmentValue, StringComparison.OrdinalIgnoreCase);
			}
			if (rightString.EndsWith("%", StringComparison.Ordinal))
			{
				var segmentValue = rightString.Substring(0, rightString.Length - 1);
				return leftString.StartsWith(segmentValue, StringComparison.OrdinalIgnoreCase);
			}
			// No wildcards and they do not match.
			return false;
		}
		// ReSharper restore SpecifyStringComparison
	}
}
