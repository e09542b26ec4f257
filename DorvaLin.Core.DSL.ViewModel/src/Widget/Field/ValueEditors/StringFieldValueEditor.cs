/*
 * Plain-text editor that converts with no change beyond turning null into an empty string.
 * Validation shortens input that is longer than the field definition's maximum length.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ValueEditors
{
    public class StringFieldValueEditor : FieldValueEditorBase<string>
    {
        public override FieldValueEditorInputType InputType
        {
            get
            {
                return FieldValueEditorInputType.Text;
            }
        }

        public StringFieldValueEditor(Func<string> getCurrentValueFunc, Func<Model.Data.IFieldDefinition> getFieldDefinitionFunc)
            : base(getCurrentValueFunc, getFieldDefinitionFunc)
        {
        }

        protected override bool TryValidateEditorValue(string editorValue, out bool modified, out string modifiedEditorValue)
        {
            // Example: with MaximumLength 5, "abcdefg" becomes "abcde" and ValidateAndSet reports
            // Modified. A maximum of zero or less, a null maximum, or empty input skips the limit.
            if (FieldDefinition?.MaximumLength != null)
            {
                if (FieldDefinition.MaximumLength.Value > 0 && !string.IsNullOrEmpty(editorValue))
                {
                    if (editorValue.Length > FieldDefinition.MaximumLength.Value)
                    {
                        modifiedEditorValue = editorValue.Substring(0, FieldDefinition.MaximumLength.Value);
                        modified = true;

                        return true;
                    }
                }
            }

            // Within the limit, the base check accepts the text unchanged.
            return base.TryValidateEditorValue(editorValue, out modified, out modifiedEditorValue);
        }

        protected override bool TryConvertFromEditorValue(string editorValue, out string value)
        {
            // String conversion never fails, so FinishEditing reports a new value whenever text
            // was entered.
            value = editorValue ?? string.Empty;

            return true;
        }

        protected override string ConvertToEditorValue(string value)
        {
            return value ?? string.Empty;
        }
    }
}
