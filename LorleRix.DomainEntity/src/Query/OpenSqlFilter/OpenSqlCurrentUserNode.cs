/*
 * Yields the current user name by calling the supplied delegate on each evaluation. The children
 * and the data object are not used.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
	public class OpenSqlCurrentUserNode : OpenSqlNodeBase
	{
		private readonly Func<string> _currentUserFunc;

		public override OpenSqlNodeType NodeType => OpenSqlNodeType.CurrentUser;

		public OpenSqlCurrentUserNode(Func<string> currentUserFunc, string sql, IEnumerable<IOpenSqlNode> children, string value = null)
			: base(sql, children, value)
		{
			_currentUserFunc = currentUserFunc;
		}

		public override object Evaluate(IDataObject dataObject)
		{
			try
			{
				// A null result or any exception from the delegate becomes an empty string. Clone
				// passes the same delegate to the copy.
				return _currentUserFunc() ?? string.Empty;
			}
			catch
			{
				return string.Empty;
			}
		}

		public override IQueryFilter Clone()
		{
			return new OpenSqlCurrentUserNode(_currentUserFunc, Sql, CloneChildren(), Value);
		}
	}
}
