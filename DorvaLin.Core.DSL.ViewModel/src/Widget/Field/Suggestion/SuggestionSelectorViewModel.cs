/*
 * Abstract base for the content of the suggestion selector popup, holding the field definition and
 * the suggested value being edited. Create reads the field's simple value type and uses reflection
 * to instantiate the generic SuggestionSelectorViewModel<T> closed over that type, which supplies
 * the suggestions, value editor and commands. Button visibility and placeholder text are read
 * straight from the capability flags of the current suggested value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ValueEditors;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Suggestion
{
    [UseAssociatedViewForAllSubclassesOf(typeof (SuggestionSelectorViewModel))]
    public abstract class SuggestionSelectorViewModel : WidgetViewModel
    {
        protected readonly IFieldDefinition FieldDefinition;
        protected readonly ISuggestedValue CurrentSuggestedValue;

        private bool[] _selections;

        public abstract IReadOnlyList<SuggestionItemViewModel> Suggestions { get; protected set; }

        // Bindings
        public abstract IFieldValueEditor ValueEditor { get; }
        internal FieldName FieldName => FieldDefinition.FieldName;
        public ICommand SuggestionSelectedCommand { get; protected init; }
        /// <summary>
        /// Only replacing the whole array raises a change notification; changing its elements in
        /// place does not.
        /// </summary>
        public bool[] Selections
        {
            get => _selections;
            protected set
            {
                _selections = value;
                OnPropertyChanged(nameof(Selections));
            }
        }

        public bool CanSelectMultiple => CurrentSuggestedValue.CanSetMultiple;

        public bool ValueEditorVisible => ValueEditor != null;
        /// <summary>
        /// The placeholder invites adding a new entry only when the value accepts custom possible
        /// values.
        /// </summary>
        public string ValueEditorPlaceholderText =>
            CurrentSuggestedValue.CanSetCustomPossibleValue
                ? Base.Resource.Strings.Strings.SuggestionSelectorSearchOrAddPlaceholder
                : Base.Resource.Strings.Strings.SuggestionSelectorSearchPlaceholder;
        public ICommand ValueEditingStartedCommand{ get; protected init; }
        public ICommand ValueEditingFinishedCommand { get; protected init; }

        public bool RemoveButtonVisible => CurrentSuggestedValue.CanClear;
        public ICommand RemoveCommand { get; protected init; }

        /// <summary>
        /// A single-select value that only takes entries from the list shows no OK button.
        /// </summary>
        public bool AcceptButtonVisible => CurrentSuggestedValue.CanSetMultiple || CurrentSuggestedValue.CanSetCustomPossibleValue;
        public ICommand AcceptCommand { get; protected init; }

        public static SuggestionSelectorViewModel Create(
            IValueFormatterService valueFormatterService,
            IDeviceInfoProvider deviceInfoProvider,
            IFieldDefinition fieldDefinition,
            ISuggestedValue currentSuggestedValue)
        {
            var sampleType = fieldDefinition.GetSimpleValueType();
            // Returns null when the field has no simple value type, so callers must handle a
            // missing selector.
            if (sampleType == null)
            {
                return null;
            }
            var type = typeof(SuggestionSelectorViewModel<>).MakeGenericType(sampleType);
            // The argument order (formatter, definition, value, device info) must match a
            // constructor of the generic subclass, because Activator.CreateInstance resolves it at
            // run time and throws MissingMethodException when no constructor matches.
            return Activator.CreateInstance(type, valueFormatterService, fieldDefinition, currentSuggestedValue, deviceInfoProvider) as SuggestionSelectorViewModel;
        }

        protected SuggestionSelectorViewModel(IFieldDefinition fieldDefinition, ISuggestedValue currentSuggestedValue)
        {
            FieldDefinition = fieldDefinition;
            CurrentSuggestedValue = currentSuggestedValue;
        }
    }
}
