/*
 * Mutable pair of a field and a SortOrderDirection that describes one sort column; both properties
 * keep their defaults until assigned.
 */
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

namespace LorleRix.DomainEntity
{
    [PublicAPI]
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Oberserves naming conventions.")]
	public class SortOrderColumn
	{
        public FieldName Field { get; set; }
        public SortOrderDirection Direction { get; set; }
	}
}
