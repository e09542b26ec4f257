/*
 * Names each kind of node in a filter expression tree: the root, table and field references,
 * literals, user and team variables, and logical, comparison and link operators. EnumMember values
 * give alternative text names for some members.
 */
using System.Runtime.Serialization;

namespace LorleRix.DomainEntity.Query
{
	public enum OpenSqlNodeType
	{
		[EnumMember(Value = "SQL_FILTER_EXPRESSION")] ExpressionRoot,
		Table,
		TableField,
		[EnumMember(Value = "SQLNumber")] Number,
		[EnumMember(Value = "SqlBoolValue")] BoolValue,
		HexNumber,
		CharLiteral,
		[EnumMember(Value = "SqlVariableCurrentUser")] CurrentUser,
		[EnumMember(Value = "SqlTeamFilter")] TeamFilter,
		[EnumMember(Value = "GWTeamFilterVariable")] GwTeamFilterVariable,
		Where,
		And,
		Or,
		UnaryComparison,
		BinaryComparison,
		Parentheses,
		ValueList,
		[EnumMember(Value = "SelectionValueSearchExpression")] SelectionValueSearch,
		[EnumMember(Value = "SqlIsLinkedToWhereExpression")] IsLinkedToWhere,
		[EnumMember(Value = "SqlIsLinkedToWherePartners")] IsLinkedToWherePartners,
		[EnumMember(Value = "SqlIsInDossierExpression")] IsInDossier,
		In,
		Not,
		[EnumMember(Value = "SqlNull")] Null,
		/// <summary>
		/// Members count up from 0, so an unset value is ExpressionRoot, not Unknown.
		/// </summary>
		Unknown
	}
}
