/*
 * Evaluates an AND node by requiring every child to evaluate to a bool, and the result is true
 * only if all of them are true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
	public class OpenSqlAndNode : OpenSqlNodeBase
	{
		public override OpenSqlNodeType NodeType => OpenSqlNodeType.And;

		public OpenSqlAndNode(string sql, IEnumerable<IOpenSqlNode> children) : base(sql, children)
		{
		}

		public override object Evaluate(IDataObject dataObject)
		{
			// Children are evaluated lazily, so evaluation stops at the first false. A node with
			// no children yields true, and a non-bool child throws.
			return Children
				.Select(child => child.Evaluate(dataObject))
				.All(childValue =>
				{
					switch (childValue)
					{
						case bool boolean:
							return boolean;
						default:
							throw new OpenSqlEvaluationException($"Non-bool child value \"{childValue}\" in {NodeType}.");
					}
				});
		}

		public override IQueryFilter Clone()
		{
			return new OpenSqlAndNode(Sql, CloneChildren());
		}
	}
}
