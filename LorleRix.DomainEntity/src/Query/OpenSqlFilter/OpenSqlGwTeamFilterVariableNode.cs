/*
 * Placeholder node whose evaluation always returns false, whatever the data object is, and never
 * evaluates its children.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
	public class OpenSqlGwTeamFilterVariableNode : OpenSqlNodeBase
	{
		public override OpenSqlNodeType NodeType => OpenSqlNodeType.GwTeamFilterVariable;

		public OpenSqlGwTeamFilterVariableNode(string sql, IEnumerable<IOpenSqlNode> children, string value = null)
			: base(sql, children, value)
		{
		}

		/// <summary>
		/// Under an AND node this false makes the whole conjunction false.
		/// </summary>
		public override object Evaluate(IDataObject dataObject)
		{
			// Not supported, just return a dummy value.
			return false;
		}

		public override IQueryFilter Clone()
		{
			return new OpenSqlGwTeamFilterVariableNode(Sql, CloneChildren(), Value);
		}
	}
}
