/*
 * Immutable holder that ties a rule name to a list of column field names and one more field name,
 * IsReadonlyColumnName; the constructor stores the given references as they are, with no checks.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

namespace LorleRix.DomainEntity
{
    [PublicAPI]
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Oberserves naming conventions.")]
	public class ReadonlyColumnRule
	{
		public string Name { get; }
		public IReadOnlyList<FieldName> Columns { get; }
		public FieldName IsReadonlyColumnName { get; }

		public ReadonlyColumnRule(string name, IReadOnlyList<FieldName> columns, FieldName isReadonlyColumnName)
		{
			Name = name;
			Columns = columns;
			IsReadonlyColumnName = isReadonlyColumnName;
		}
	}
}
