using System;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;

namespace DorvaLin.Core.Framework.Data {
    /// <summary>
    /// Field contract used inside the framework; it owns its value change events and its
    /// suggestions.
    /// </summary>
    internal interface IWrappingCoreField : ICoreField, ICoreDataChangeEventOwner<ValueChangedEventArgs> {
        ISuggestionProvider SuggestionProvider { get; }
        
        /// <summary>
        /// Nests the value change; by this, the change event will be suppressed.
        /// On dispose only one single value change event will be raised.
        /// This affects all possible change event arguments (e.g. a modified reference value also changes the field value,
        /// so only one event with RefId and Value changed is fired, in this last example, two events for RefId and Value
        /// would be raised instead).
        /// </summary>
        /// <returns>A disposable instance to remove the nesting and to finish with raising the change event</returns>
        IDisposable WithNoValueChange();
        
        /// <summary>
        /// Nests the value change; by this, the change event will be suppressed.
        /// On dispose only one single value change event will be raised.
        /// This affects all possible change event arguments (e.g. a modified reference value also changes the field value,
        /// so only one event with RefId and Value changed is fired, in this last example, two events for RefId and Value
        /// would be raised instead).
        /// </summary>
        /// <param name="cachedMode">Determines whether the event should be always raised, regardless where the value is changed in code (cached mode), or whether it should be raised only when the value actually changes (by comparing the value with the original value)</param>
        /// <returns>A disposable instance to remove the nesting and to finish with raising the change event</returns>
        IDisposable WithSingleValueChange(bool cachedMode);
        
        /// <summary>
        /// Raises a value change without a previous value, for cases where the old value is not
        /// known.
        /// </summary>
        void TriggerValueChangedWithoutOldValue();
        void TriggerValueChangedWithOldValue(object oldObjectValue);

        /// <summary>
        /// Called when a value this field's validation depends on has changed.
        /// </summary>
        void OnValidationDependencyChanged();
    }
}
