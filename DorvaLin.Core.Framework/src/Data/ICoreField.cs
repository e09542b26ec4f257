/*
 * Contract for one field of a data object: identity and definitions, right and lock state, typed
 * value access, display text, suggestions, input state and validation, each with its own change
 * event. Internal members serve the change machinery: an event owner for ValueChanged, IDisposable
 * scopes from WithNoValueChange and WithSingleValueChange, and triggers that raise a value change
 * with or without the previous value.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using DorvaLin.Core.Framework.Data.Validation;
using DorvaLin.Core.Framework.Data.ValueType;

namespace DorvaLin.Core.Framework.Data
{
    public interface ICoreField
    {
        FieldName FieldName { get; }

        string Caption { get; }

        IFieldDefinition Definition { get; }

        MutableFieldDefinition MutableDefinition { get; }

        FieldRight Right { get; }

        bool Locked { get; }

        internal ICoreDataObject CoreDataObject { get; }

        internal IDependentFields DependentFields { get; }

        bool HasSuggestions { get; }

        internal ISuggestionProvider SuggestionProvider { get; }

        T GetValue<T>();

        void SetValue<T>(T value);

        string DisplayValue { get; }

        string GetDisplayValue(ValueFormatOptions valueFormatOptions);

        /// <summary>
        /// Formats using the given field definition rather than only the field's own.
        /// </summary>
        string GetDisplayValue(IFieldDefinition fieldDefinition, ValueFormatOptions valueFormatOptions = ValueFormatOptions.Default);

        ISuggestedValue CreateCustomSuggestedValue(ISuggestionProvider suggestionProvider);

        /// <summary>
        /// Public way to raise ValueChanged on demand; the internal variants decide whether the old
        /// value is passed.
        /// </summary>
        void TriggerValueChanged();

        event ValueChangedEventHandler ValueChanged;

        internal ICoreDataChangeEventOwner<ValueChangedEventArgs> ValueChangeEventOwner { get; }

        internal IDisposable WithNoValueChange();

        internal IDisposable WithSingleValueChange(bool cachedMode);

        internal void TriggerValueChangedWithoutOldValue();

        internal void TriggerValueChangedWithOldValue(object oldObjectValue);

        void TriggerInputStateChanged();

        /// <summary>
        /// InputState is settable; InputStateChanged lets listeners react, and
        /// TriggerInputStateChanged raises it explicitly.
        /// </summary>
        FieldInputState InputState { get; set; }

        event FieldInputStateChangedEventHandler InputStateChanged;

        Task<IEnumerable<ValidationIssue>> ValidateAsync(CoreDataValidationType validationTypes = CoreDataValidationType.All);

        event EventHandler ValidationStateChanged;

        /// <summary>
        /// Internal entry for when data this field's validation depends on changes.
        /// </summary>
        internal void OnValidationDependencyChanged();
    }
}
