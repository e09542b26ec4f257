/*
 * A read-only set of query columns that can report whether it includes a field.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Querying.Columns
{
	public interface IQueryColumns : IReadOnlyCollection<IQueryColumn>
	{
		bool ContainsField(FieldName fieldName);
	}
}
