/*
 * Evaluates a binary comparison node. It computes exactly two child values, maps the operator text
 * onto a ComparisonOperator and delegates to FilterValueComparer. Any failure in that comparison
 * is rethrown as OpenSqlEvaluationException, with the original exception as its inner exception.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
	public class OpenSqlBinaryComparisonNode : OpenSqlNodeBase
	{
		public override OpenSqlNodeType NodeType => OpenSqlNodeType.BinaryComparison;

		public string Operator => Value;

		public OpenSqlBinaryComparisonNode(string sql, IEnumerable<IOpenSqlNode> children, string value) : base(sql, children, value)
		{
		}

		public override object Evaluate(IDataObject dataObject)
		{
			// Any count other than two is rejected before either child is evaluated.
			if (Children.Count != 2)
			{
				throw new OpenSqlEvaluationException($"Invalid number of children {Children.Count} in {NodeType}.");
			}
			var leftValue = Children[0].Evaluate(dataObject);
			var rightValue = Children[1].Evaluate(dataObject);
			// Both children are evaluated before the operator is checked. The text is upper-cased,
			// so "like" works, but "NOT LIKE" must have exactly one space. NotLikeOrNull is never
			// produced here.
			switch (Operator.ToUpperInvariant())
			{
				case "=":
					return Compare(leftValue, ComparisonOperator.Equal, rightValue);
				case "!=":
					return Compare(leftValue, ComparisonOperator.NotEqual, rightValue);
				case "<":
					return Compare(leftValue, ComparisonOperator.LessThan, rightValue);
				case "<=":
					return Compare(leftValue, ComparisonOperator.LessThanOrEqual, rightValue);
				case ">":
					return Compare(leftValue, ComparisonOperator.GreaterThan, rightValue);
				case ">=":
					return Compare(leftValue, ComparisonOperator.GreaterThanOrEqual, rightValue);
				case "LIKE":
					return Compare(leftValue, ComparisonOperator.Like, rightValue);
				case "NOT LIKE":
					return Compare(leftValue, ComparisonOperator.NotLike, rightValue);
				default:
					throw new OpenSqlEvaluationException($"Unknown operator {Operator} in {NodeType}.");
			}
		}

		private bool Compare(object leftValue, ComparisonOperator comparisonOperator, object rightValue)
		{
			// Exceptions from the comparer, such as a non-string Like operand or a failing
			// CompareTo, are caught and wrapped.
			try
			{
				return FilterValueComparer.Compare(leftValue, comparisonOperator, rightValue);
			}
			catch (Exception catchedException)
			{
				throw new OpenSqlEvaluationException($"Error comparing \"{leftValue}\" {comparisonOperator} \"{rightValue}\" in {NodeType}",
					catchedException);
			}
		}

		public override IQueryFilter Clone()
		{
			return new OpenSqlBinaryComparisonNode(Sql, CloneChildren(), Value);
		}
	}
}
