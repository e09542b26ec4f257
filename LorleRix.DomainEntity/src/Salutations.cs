/*
 * Immutable set of salutation data: a preferred value plus two maps from Gender to string arrays,
 * named AddressTerms and AddressLetters. The constructor keeps the given references, so the maps
 * and arrays stay shared with the caller.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

namespace LorleRix.DomainEntity
{
    [PublicAPI]
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Oberserves naming conventions.")]
	public sealed class Salutations
	{
		public string PreferredValue { get; }
		public IReadOnlyDictionary<Gender, string[]> AddressTerms { get; }
		public IReadOnlyDictionary<Gender, string[]> AddressLetters { get; }

		public Salutations(string preferredValue, IReadOnlyDictionary<Gender, string[]> addressTerms, IReadOnlyDictionary<Gender, string[]> addressLetters)
		{
			PreferredValue = preferredValue;
			AddressTerms = addressTerms;
			AddressLetters = addressLetters;
		}
	}
}
