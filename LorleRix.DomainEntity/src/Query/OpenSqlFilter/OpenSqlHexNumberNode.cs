/*
 * Evaluates a hex literal to its digit text, not to a number.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;  

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
	public class OpenSqlHexNumberNode : OpenSqlNodeBase
	{
		public override OpenSqlNodeType NodeType => OpenSqlNodeType.HexNumber;

		public OpenSqlHexNumberNode(string sql, IEnumerable<IOpenSqlNode> children, string value) : base(sql, children, value)
		{
		}

		public override object Evaluate(IDataObject dataObject)
		{
			// The "0x" or "0X" prefix is stripped, so "0x1F" yields the string "1F". As a string,
			// it compares case-insensitively with other strings in FilterValueComparer. A null
			// Value throws.
			var returnValue = Value;
			// ReSharper disable once SpecifyStringComparison
			if (returnValue.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
			{
				returnValue = returnValue.Substring(2);
			}
			return returnValue;
		}

		public override IQueryFilter Clone()
		{
			return new OpenSqlHexNumberNode(Sql, CloneChildren(), Value);
		}
	}
}
