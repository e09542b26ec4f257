/*
 * Returns a quoted character literal as plain text, without evaluating the children.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
	public class OpenSqlCharLiteralNode : OpenSqlNodeBase
	{
		public override OpenSqlNodeType NodeType => OpenSqlNodeType.CharLiteral;

		public OpenSqlCharLiteralNode(string sql, IEnumerable<IOpenSqlNode> children, string value) : base(sql, children, value)
		{
		}

		public override object Evaluate(IDataObject dataObject)
		{
			// Trim removes every leading and trailing quote, so "'abc'" becomes "abc" and inner
			// quotes stay; a null Value throws.
			return Value.Trim('\'');
		}

		public override IQueryFilter Clone()
		{
			return new OpenSqlCharLiteralNode(Sql, CloneChildren(), Value);
		}
	}
}
