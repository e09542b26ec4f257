/*
 * Top node of a parsed expression, which passes its single child's value through unchanged.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
	public class OpenSqlExpressionRootNode : OpenSqlNodeBase
	{
		public override OpenSqlNodeType NodeType => OpenSqlNodeType.ExpressionRoot;

		public OpenSqlExpressionRootNode(string sql, IEnumerable<IOpenSqlNode> children) : base(sql, children)
		{
		}

		public override object Evaluate(IDataObject dataObject)
		{
			// Exactly one child is required. The result is not forced to bool, so the caller gets
			// whatever type the child returns.
			if (Children.Count != 1)
			{
				throw new OpenSqlEvaluationException($"Invalid number of children {Children.Count} in {NodeType}.");
			}
			return Children[0].Evaluate(dataObject);
		}

		public override IQueryFilter Clone()
		{
			return new OpenSqlExpressionRootNode(Sql, CloneChildren());
		}
	}
}
