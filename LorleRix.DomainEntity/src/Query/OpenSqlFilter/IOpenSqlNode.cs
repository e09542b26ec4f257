/*
 * A filter tree node with a node type, child nodes and per-object evaluation.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
	public interface IOpenSqlNode : IQueryFilter
	{
		OpenSqlNodeType NodeType { get; }

		IReadOnlyList<IOpenSqlNode> Children { get; }

		object Evaluate(IDataObject dataObject);
	}
}
