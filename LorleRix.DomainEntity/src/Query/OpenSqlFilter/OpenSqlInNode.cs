/*
 * Evaluates IN and NOT IN by testing the left child's value against a list of objects produced by
 * the right child.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
	public class OpenSqlInNode : OpenSqlNodeBase
	{
		public override OpenSqlNodeType NodeType => OpenSqlNodeType.In;

		public string Operator => Value;

		public OpenSqlInNode(string sql, IEnumerable<IOpenSqlNode> children, string value) : base(sql, children, value)
		{
		}

		public override object Evaluate(IDataObject dataObject)
		{
			if (Children.Count != 2)
			{
				throw new OpenSqlEvaluationException($"Invalid number of children {Children.Count} in {NodeType}.");
			}
			var leftValue = Children[0].Evaluate(dataObject);
			// The right child must yield a List<object>; any other result, including null, throws.
			var rightValue = Children[1].Evaluate(dataObject) as List<object>;
			if (rightValue == null)
			{
				throw new OpenSqlEvaluationException($"Invalid list type {Children[1].NodeType} in {NodeType}.");
			}
			// Unlike the binary comparison node, the operator is matched exactly, so "in" or "NOT
			// IN" throws.
			switch (Operator)
			{
				case "IN":
					// Contains uses object.Equals rather than FilterValueComparer, so "abc" does
					// not match "ABC" and int 1 does not match long 1. A null left value matches a
					// null entry.
					return rightValue.Contains(leftValue);
				case "NOT IN":
					return !rightValue.Contains(leftValue);
				default:
					throw new OpenSqlEvaluationException($"Unknown operator {Operator} in {NodeType}.");
			}
		}

		public override IQueryFilter Clone()
		{
			return new OpenSqlInNode(Sql, CloneChildren(), Value);
		}
	}
}
