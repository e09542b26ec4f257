/*
 * Describes a selection value drawn from a possible-value collection. It has a cardinality,
 * capability flags for clearing, multiple values and custom entries, and the current values. It
 * can be set to one value or many, or cleared. It is equatable with other ISuggestedValue
 * instances and exposes a PossibleValuesChanged event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;
using SelectionValueListFieldType = LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.Framework.Data.ValueType
{
	public interface ISuggestedValue : IComplexValue, IEquatable<ISuggestedValue>
	{
		SelectionValueListFieldType.PossibleValueCardinality Cardinality { get; }
		SelectionValueListFieldType.IPossibleValueCollection PossibleValues { get; }
		event EventHandler PossibleValuesChanged;

		bool CanClear { get; }
		bool CanSetMultiple { get; }
		bool CanSetCustomPossibleValue { get; }

		bool HasValue { get; }

		IEnumerable<SelectionValueListFieldType.IPossibleValue> Values { get; }

		void Set(SelectionValueListFieldType.IPossibleValue value);
		/// <summary>
		/// This overload takes a sequence; CanSetMultiple is the matching capability flag a caller
		/// can consult first.
		/// </summary>
		void Set(IEnumerable<SelectionValueListFieldType.IPossibleValue> values);
		void Clear();
	}
}
