/*
 * Turns a boolean literal node into a bool; the data object and the children are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
	public class OpenSqlBoolValueNode : OpenSqlNodeBase
	{
		public override OpenSqlNodeType NodeType => OpenSqlNodeType.BoolValue;

		public OpenSqlBoolValueNode(string sql, IEnumerable<IOpenSqlNode> children, string value) : base(sql, children, value)
		{
		}

		/// <summary>
		/// Only the text "true" gives true, in any case. Null, "1" or "yes" give false.
		/// </summary>
		public override object Evaluate(IDataObject dataObject)
		{
			// ReSharper disable once SpecifyStringComparison
			return Value != null && Value.Equals("true", StringComparison.OrdinalIgnoreCase);
		}

		public override IQueryFilter Clone()
		{
			return new OpenSqlBoolValueNode(Sql, CloneChildren(), Value);
		}
	}
}
