/*
 * An internal query column bound to one field under an alias.
 */
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Querying.Columns
{
	internal interface IQueryFieldColumn : IQueryColumn
	{
		FieldName FieldName { get; }
		string Alias { get; }
	}
}
