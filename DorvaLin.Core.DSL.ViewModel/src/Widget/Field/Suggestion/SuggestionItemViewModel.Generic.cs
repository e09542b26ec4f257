/*
 * Exposes the base item's GetDatabaseValue<T>() result as a typed DatabaseValue property; the
 * constructor passes every argument straight to the base.
 */
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Suggestion
{
    public class SuggestionItemViewModel<T> : SuggestionItemViewModel
    {
        public T DatabaseValue
        {
            get
            {
                return GetDatabaseValue<T>();
            }
        }

        public SuggestionItemViewModel(IPossibleValue possibleValue, string displayValue, int index) : base(possibleValue, displayValue, index) { }
    }
}
