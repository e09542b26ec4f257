/*
 * Adapts the string-based editor base to nullable numeric values and uses the device's format
 * culture in both directions. Empty text maps to null. Other text goes to the subclass's
 * culture-aware overload and, if that fails, is tried once more after removing every character
 * that is not a digit, the culture's negative sign or its decimal separator. Formatting maps null
 * to an empty string and hands non-null values to the subclass. Both string-level overrides are
 * sealed, so subclasses supply only the culture-aware pair.
 */
using System;
using System.Linq;
using DorvaLin.Core.Base.Interface.DeviceInfo;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ValueEditors
{
    public abstract class NumericFieldValueEditorBase<TValue> : FieldValueEditorBase<TValue?> where TValue : struct, IComparable<TValue>
    {
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        protected NumericFieldValueEditorBase(IDeviceInfoProvider deviceInfoProvider, Func<TValue?> getCurrentValueFunc, 
            Func<Model.Data.IFieldDefinition> getFieldDefinitionFunc)
            : base(getCurrentValueFunc, getFieldDefinitionFunc)
        {
            _deviceInfoProvider = deviceInfoProvider;
        }

        protected sealed override bool TryConvertFromEditorValue(string editorValue, out TValue? value)
        {
            // Null or empty text converts successfully to null, so clearing the input clears the
            // field's value.
            if (string.IsNullOrEmpty(editorValue))
            {
                value = null;

                return true;
            }

            var formatCulture = _deviceInfoProvider.FormatCulture;

            if (TryConvertFromEditorValue(editorValue, formatCulture, out value))
            {
                return true;
            }

            // Example with "," as group separator and "." as decimal separator: "1,234 kg" fails
            // the first parse, is stripped to "1234" and converts to 1234. Group separators are
            // stripped too, so "1,234.5" becomes "1234.5" before parsing.
            string cleanedEditorValue = StripNonNumberChars(editorValue, formatCulture.NumberFormat);

            return TryConvertFromEditorValue(cleanedEditorValue, formatCulture, out value);
        }

        protected abstract bool TryConvertFromEditorValue(string editorValue, IFormatProvider formatProvider, out TValue? value);

        private string StripNonNumberChars(string input, System.Globalization.NumberFormatInfo numberFormat)
        {
            // Every character of a multi-character sign or separator string is allowed on its own.
            var allowedChars = new System.Collections.Generic.HashSet<char>();

            void AddAllowedChar(string allowedString)
            {
                if (allowedString != null)
                {
                    foreach (char ch in allowedString)
                    {
                        allowedChars.Add(ch);
                    }
                }
            }

            AddAllowedChar(numberFormat.NegativeSign);
            AddAllowedChar(numberFormat.NumberDecimalSeparator);

            // The output can never be longer than the input, so a buffer of the input's length is
            // enough.
            char[] buffer = new char[input.Length];
            int bufferPos = 0;

            for (int i = 0; i < input.Length; ++i)
            {
                char ch = input[i];

                if ((ch >= '0' && ch <= '9') || allowedChars.Contains(ch))
                {
                    buffer[bufferPos++] = ch;
                }
            }

            return new string(buffer, 0, bufferPos);
        }

        protected sealed override string ConvertToEditorValue(TValue? value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            return ConvertToEditorValue(value.Value, _deviceInfoProvider.FormatCulture);
        }

        protected abstract string ConvertToEditorValue(TValue value, IFormatProvider formatProvider);
    }
}
