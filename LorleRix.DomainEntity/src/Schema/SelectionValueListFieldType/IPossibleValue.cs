/*
 * One entry of a selection list, with a database value, an optional language-specific database
 * value and a display value, each read or compared generically by type.
 */
using System;

namespace LorleRix.DomainEntity.Schema.SelectionValueListFieldType
{
	public interface IPossibleValue : IEquatable<IPossibleValue>
	{
		bool IsCustom { get; }

		string DisplayId { get; }

		bool HasDatabaseLanguageValue { get; }

		T GetDatabaseValue<T>();

		T GetDatabaseLanguageValue<T>();

		T GetDisplayValue<T>();

		bool DatabaseValueEquals<T>(T databaseValue);

		bool DatabaseLanguageValueEquals<T>(T databaseLanguageValue);

		bool DisplayValueEquals<T>(T displayValue);

		bool DisplayValueOfType<T>();
	}
}
