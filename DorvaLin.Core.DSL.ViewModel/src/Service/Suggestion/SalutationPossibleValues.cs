/*
 * Immutable result of a salutation lookup: the address-term and address-letter values offered for
 * one salutation entry, plus the preferred value that SalutationPossibleValuesProvider matches
 * case-insensitively, where a null or empty one marks the fallback entry.
 */
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Service.Suggestion
{
    public class SalutationPossibleValues
    {
        public SalutationPossibleValues(
            PossibleValues addressTermPossibleValues,
            PossibleValues addressLetterPossibleValues,
            string preferredValue = null)
        {
            AddressTermPossibleValues = addressTermPossibleValues;
            AddressLetterPossibleValues = addressLetterPossibleValues;
            PreferredValue = preferredValue;
        }

        public PossibleValues AddressTermPossibleValues { get; }
        public PossibleValues AddressLetterPossibleValues { get; }
        public string PreferredValue { get; }
    }
}
