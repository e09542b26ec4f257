/*
 * One row in the suggestion selector: the text to show, a selected flag the selector can change,
 * and a delegate that supplies the possible value the row stands for.
 */
using System;
using DorvaLin.Core.Framework.Common.Binding;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Suggestion
{
    public class SuggestionItemViewModel : BaseViewModel
    {
        private readonly Func<IPossibleValue> _possibleValueFunc;

        public string DisplayValue { get; }
        public bool Selected { get; set; }

        public SuggestionItemViewModel(Func<IPossibleValue> possibleValueFunc, string displayValue, bool selected)
        {
            _possibleValueFunc = possibleValueFunc;
            DisplayValue = displayValue;
            Selected = selected;
        }

        /// <summary>
        /// Runs the stored delegate on every call, so the possible value is only produced when it
        /// is asked for.
        /// </summary>
        public IPossibleValue CreatePossibleValue() => _possibleValueFunc();
    }
}
