/*
 * Declares the editing contract for a field's string value: an editor reports its input type and
 * editing state and signals changes through events, while the generic form adds StartEditing and a
 * FinishEditing that returns a typed editing result.
 */
using System;
using DorvaLin.Core.Framework.Common.Validation;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ValueEditors
{
    /// <summary>
    /// Handlers receive both the previous and the new editing text, so they can compare the two
    /// without keeping their own state.
    /// </summary>
    public delegate void FieldValueEditingValueChangedEventHandler(IFieldValueEditor sender,
        string oldEditingValue, string newEditingValue);

    public enum FieldValueEditorInputType
    {
        Text,
        WholeNumber,
        DecimalNumber
    }

    public interface IFieldValueEditor : IValidatedValue<string>
    {
        FieldValueEditorInputType InputType { get; }

        bool IsEditing { get; }

        event EventHandler EditingStarted;
        event EventHandler EditingFinished;

        bool IsEditingValueChanged { get; }

        bool IsEditingValueEmpty { get; }

        event FieldValueEditingValueChangedEventHandler EditingValueChanged;

        event EventHandler EditingValueEmptyChanged;

        void TriggerValueChanged();
    }

    public interface IFieldValueEditor<TValue> : IFieldValueEditor, IValidatedValue<string>
    {
        void StartEditing();

        FieldValueEditingResult<TValue> FinishEditing();
    }
}
