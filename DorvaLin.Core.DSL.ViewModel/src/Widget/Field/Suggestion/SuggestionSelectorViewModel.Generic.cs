/*
 * Backs a suggestion picker for one field: it lists the field's possible values with their
 * selected state, narrows them as the user types into a typed value editor, and writes the chosen
 * values back to the current suggested value. _originalSuggestions holds the unfiltered items
 * built once in the constructor. AllSuggestions holds those items plus any custom "add new" item,
 * and selection and Accept work over it. Suggestions is the filtered view that is shown, and
 * Selections mirrors its flags index by index. A custom item reads _customValue only when Accept
 * asks it for its value, so that value must already be set from the editor by then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ValueEditors;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Suggestion
{
    public class SuggestionSelectorViewModel<T>: SuggestionSelectorViewModel
    {        
        private readonly IValueFormatterService _valueFormatterService;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        /// <summary>
        /// Filtering always starts from this list, so typing and then deleting characters restores
        /// items instead of narrowing earlier results further.
        /// </summary>
        private readonly IReadOnlyList<SuggestionItemViewModel> _originalSuggestions;

        private IReadOnlyList<SuggestionItemViewModel> _suggestions;
        private IReadOnlyList<SuggestionItemViewModel> AllSuggestions { get; set; }
        public override IReadOnlyList<SuggestionItemViewModel> Suggestions
        {
            get => _suggestions;        
            // Recomputing Selections here keeps the flag array aligned with whatever list is shown
            // now.
            protected set
            {
                _suggestions = value;
                OnPropertyChanged();
                UpdateSelections();
            }
        }

        public override IFieldValueEditor ValueEditor => _valueEditor;

        /// <summary>
        /// Filled when editing finishes and read later by the custom item's value factory.
        /// </summary>
        private T _customValue;
        private readonly IFieldValueEditor<T> _valueEditor;

        public SuggestionSelectorViewModel(IValueFormatterService valueFormatterService, IFieldDefinition fieldDefinition, ISuggestedValue currentSuggestedValue, IDeviceInfoProvider deviceInfoProvider) : base(fieldDefinition, currentSuggestedValue)
        {
            _valueFormatterService = valueFormatterService;
            _deviceInfoProvider = deviceInfoProvider;
            // May be null when the built editor is not an IFieldValueEditor<T>, which is why
            // editor use below checks for null.
            _valueEditor = CreateFieldValueEditor();
            if (_valueEditor != null)
            {
                _valueEditor.EditingValueChanged += OnEditingValueChanged;
            }
            ValueEditingStartedCommand = new SimpleCommand(CustomValueEditingStarted);
            ValueEditingFinishedCommand = new SimpleCommand(CustomValueEditingFinished);
            SuggestionSelectedCommand = new SimpleCommand<SuggestionItemViewModel>(SuggestionSelected);
            RemoveCommand = new SimpleCommand(Remove);
            AcceptCommand = new SimpleCommand(Accept);

            // ToArray runs the iterator exactly once, so the single-select bookkeeping in Selected
            // is applied once and all three properties share the same item objects.
            _originalSuggestions = CreateSuggestionItemViewModels().ToArray();
            AllSuggestions = _originalSuggestions;
            Suggestions = _originalSuggestions;
               
        }

        #region ValueEditor

        private IFieldValueEditor<T> CreateFieldValueEditor()
        {
            // Chooses the editor by T: int?, long? and decimal? get numeric editors, and any other
            // T falls back to a string editor.
            IFieldValueEditor CreateEditor()
            {
                if (typeof(T) == typeof(int?))
                {
                    return new IntegerFieldValueEditor(_deviceInfoProvider, () => default(int?), () => FieldDefinition);
                }
                if (typeof(T) == typeof(long?))
                {
                    return new LongFieldValueEditor(_deviceInfoProvider, () => default(long?), () => FieldDefinition);
                }
                if (typeof(T) == typeof(decimal?))
                {
                    return new DecimalFieldValueEditor(_deviceInfoProvider, () => default(decimal?), () => FieldDefinition);
                }
                return new StringFieldValueEditor(() => null, () => FieldDefinition);
            }

            // The as cast yields null when the chosen editor does not implement
            // IFieldValueEditor<T>.
            return CreateEditor() as IFieldValueEditor<T>;
        }

        /// <summary>
        /// Keeps original items whose display text contains the typed text under a culture-aware,
        /// case-insensitive match, so typing "ap" keeps both "Apple" and "Grape".
        /// </summary>
        private void OnEditingValueChanged(IFieldValueEditor sender, string oldValue, string newValue)
        {
            var allSuggestions = _originalSuggestions.ToList();
            var newSuggestions = allSuggestions.Where(item => item.DisplayValue.IndexOf(newValue, StringComparison.CurrentCultureIgnoreCase) >= 0).ToList();

            // A custom item is offered only when custom values are allowed, the text is non-empty
            // and no remaining item matches the text exactly.
            if (CurrentSuggestedValue.CanSetCustomPossibleValue && !string.IsNullOrEmpty(newValue) && !newSuggestions.Any(item => item.DisplayValue.Equals(newValue, StringComparison.CurrentCultureIgnoreCase)))
            {
                // The factory is not run here; it builds the value from _customValue at Accept
                // time. The item starts unselected.
                var newItem = new SuggestionItemViewModel(CreateCustomPossibleValue, $"{newValue} {Strings.SuggestionSelectorAddNewItemSuffix}", false);
                allSuggestions.Insert(0, newItem);
                AllSuggestions = allSuggestions;
                newSuggestions.Insert(0, newItem);
            }

            Suggestions = newSuggestions;
        }

        private IPossibleValue CreateCustomPossibleValue()
        {
            // Null when the custom value equals the field default; GetSelectedPossibleValues then
            // drops it through NotNull.
            return Equals(_customValue, FieldDefinition.GetDefaultFieldValue(false)) ? null : PossibleValue.CreateCustom(_customValue, _customValue?.ToString());
        }

        #endregion

        #region Suggestion Items

        /// <summary>
        /// Custom values that are currently set come first, each selected. Then every possible
        /// value follows, selected when its database value is among the current values. Selected
        /// custom possible values are skipped, since the first loop already listed the current
        /// custom values.
        /// </summary>
        private IEnumerable<SuggestionItemViewModel> CreateSuggestionItemViewModels()
        {
            var oneSelected = false;

            IPossibleValue[] currentSuggestedValue = CurrentSuggestedValue.Values.ToArray();
            foreach (var possibleValue in currentSuggestedValue.Where(value => value.IsCustom))
            {
                yield return CreateSuggestionItemViewModel(possibleValue, Selected(true));
            }

            var selectedSuggestedValues = new HashSet<T>(currentSuggestedValue.Select(value => value.GetDatabaseValue<T>()));
            foreach (var possibleValue in CurrentSuggestedValue.PossibleValues)
            {
                var selected = selectedSuggestedValues.Contains(possibleValue.GetDatabaseValue<T>());
                if (selected && possibleValue.IsCustom)
                {
                    continue;
                }
                yield return CreateSuggestionItemViewModel(possibleValue, Selected(selected));
            }

            // In single-select mode only the first selected item keeps its flag, so with current
            // values A and B, A stays selected and B is shown unselected.
            bool Selected(bool selected)
            {
                if (CurrentSuggestedValue.CanSetMultiple || !selected)
                {
                    return selected;
                }
                if (oneSelected)
                {
                    return false;
                }
                oneSelected = true;
                return true;
            }
        }

        private SuggestionItemViewModel CreateSuggestionItemViewModel(IPossibleValue possibleValue, bool selected)
        {
            var formattedValue = _valueFormatterService.Format(possibleValue, FieldDefinition, ValueFormatOptions.Default);

            return new SuggestionItemViewModel(() => possibleValue, formattedValue, selected);
        }

        private void SuggestionSelected(SuggestionItemViewModel suggestionItemViewModel)
        {
            if (suggestionItemViewModel == null)
            {
                return;
            }

            var currentState = suggestionItemViewModel.Selected;

            // In single-select mode a tap replaces the whole selection and commits it at once.
            if (!CurrentSuggestedValue.CanSetMultiple)
            {
                foreach (var suggestion in AllSuggestions)
                {
                    suggestion.Selected = false;
                }
                suggestionItemViewModel.Selected = true;
                Accept();
                return;
            }

            // Counted over AllSuggestions, so selected items hidden by the filter still count.
            var numSelected = AllSuggestions.Count(suggestion => suggestion.Selected);
            // Toggles the item unless that would deselect the only selected item while clearing is
            // not allowed; for example, with CanClear false and one item selected, tapping that
            // item does nothing.
            if(CurrentSuggestedValue.CanClear || numSelected != 1 || !currentState)
            {
                suggestionItemViewModel.Selected = !currentState;
            }

            UpdateSelections();
        }

        private void UpdateSelections()
        {
            Selections = Suggestions.Select(suggestion => suggestion.Selected).ToArray();
        }

        #endregion

        #region Commands

        private void Remove()
        {
            // Clearing is refused without closing the form when the value cannot be cleared.
            if (!CurrentSuggestedValue.CanClear)
            {
                return;
            }
            CurrentSuggestedValue.Clear();
            OwnerForm?.DismissAsync();
        }

        private void Accept()
        {
            // Finishing a pending edit first stores _customValue, which any selected custom item
            // needs when it builds its value.
            if (ValueEditor?.IsEditing == true)
            {
                CustomValueEditingFinished();
            }
            CurrentSuggestedValue.Set(GetSelectedPossibleValues());
            OwnerForm?.DismissAsync();
        }

        private IEnumerable<IPossibleValue> GetSelectedPossibleValues()
        {
            // Using AllSuggestions keeps selections that the current filter hides.
            return AllSuggestions.Where(suggestion => suggestion.Selected).Select(suggestion => suggestion.CreatePossibleValue()).NotNull();
        }

        private void CustomValueEditingStarted()
        {
            _valueEditor?.StartEditing();
        }

        private void CustomValueEditingFinished()
        {
            if (_valueEditor == null)
            {
                return;
            }
            var result = _valueEditor.FinishEditing();
            if(result.HasNewValue)
            {
                _customValue = result.NewValue;
            }
            else
            {
                // With no new value, the custom value is reset to the field default, which makes
                // CreateCustomPossibleValue yield null.
                _customValue = (T)FieldDefinition.GetDefaultFieldValue(false);
            }
        }

        #endregion
    }
}
