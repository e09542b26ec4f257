/*
 * A read-only set of possible values, fetched by index with or without a default, or found by
 * database, language or display value or display id.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Schema.SelectionValueListFieldType
{
	public interface IPossibleValueCollection : IReadOnlyCollection<IPossibleValue>
	{
		IPossibleValue GetByIndex(int index);

		IPossibleValue GetByIndexOrDefault(int index);

		IPossibleValue FindByDatabaseValue(object databaseValue);

		IPossibleValue FindByDatabaseLanguageValue(string databaseLanguageValue);

		IPossibleValue FindByDisplayValue(object databaseValue);

		IPossibleValue FindByDisplayId(string displayId);
	}
}
