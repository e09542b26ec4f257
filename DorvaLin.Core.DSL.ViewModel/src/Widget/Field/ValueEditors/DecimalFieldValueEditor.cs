/*
 * Turns typed text into a decimal and a decimal back into display text for a numeric field editor.
 * Parsing uses the supplied format provider, then rounds to the field definition's scale when one
 * exists. Display uses group separators and as many decimal places as the scale allows, trimming
 * trailing zeros only when the format options ask for it.
 */
using System;
using System.Globalization;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Framework.Data.Formatting;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ValueEditors
{
    public class DecimalFieldValueEditor : NumericFieldValueEditorBase<decimal>
    {
        /// <summary>
        /// Stays null when the three-argument constructor is used, so trailing zeros are then never
        /// trimmed.
        /// </summary>
        private readonly Func<ValueFormatOptions> _getValueFormatOptionsFunc;

        public override FieldValueEditorInputType InputType
        {
            get
            {
                return FieldValueEditorInputType.DecimalNumber;
            }
        }

        public DecimalFieldValueEditor(IDeviceInfoProvider deviceInfoProvider, Func<decimal?> getCurrentValueFunc, 
            Func<Model.Data.IFieldDefinition> getFieldDefinitionFunc)
            : base(deviceInfoProvider, getCurrentValueFunc, getFieldDefinitionFunc)
        {
        }

        public DecimalFieldValueEditor(IDeviceInfoProvider deviceInfoProvider, Func<decimal?> getCurrentValueFunc, 
            Func<Model.Data.IFieldDefinition> getFieldDefinitionFunc, Func<ValueFormatOptions> getValueFormatOptionsFunc)
            : this(deviceInfoProvider, getCurrentValueFunc, getFieldDefinitionFunc)
        {
            _getValueFormatOptionsFunc = getValueFormatOptionsFunc;
        }

        protected override bool TryConvertFromEditorValue(string editorValue, IFormatProvider formatProvider, out decimal? value)
        {
            // Makes sure the out value is null whenever parsing fails.
            value = null;

            // Float style accepts signs, decimal points and exponents such as "1.5E3"; thousands
            // separators are not accepted here.
            if (decimal.TryParse(editorValue, NumberStyles.Float, formatProvider, out decimal decimalValue))
            {
                value = decimalValue;

                // With no field definition the scale is null, and the parsed value is kept
                // unrounded.
                var scale = FieldDefinition?.Scale;

                try
                {
                    if (scale != null)
                    {
                        // Midpoints round away from zero: with scale 2, 2.345 gives 2.35 and
                        // -2.345 gives -2.35.
                        value = Math.Round(value.Value, scale.Value, MidpointRounding.AwayFromZero);
                    }
                }
                catch (Exception)
                {
                }

                // Parsed text counts as converted even when no rounding was applied.
                return true;
            }

            return false;
        }

        protected override string ConvertToEditorValue(decimal value, IFormatProvider formatProvider)
        {
            var scale = FieldDefinition?.Scale;

            string numberFormat;
            if (scale != null)
            {
                // The '0' placeholder forces every scaled decimal place to be shown.
                char placeholderChar = '0';
                // With TrimNonSignificantDecimalDigits and scale 2, 1.50 shows as "1.5" instead of "1.50".
                if (_getValueFormatOptionsFunc?.Invoke().HasFlag(ValueFormatOptions.TrimNonSignificantDecimalDigits) == true)
                {
                    placeholderChar = '#';
                }

                // With scale 3 and no trimming this builds "#,0.000", so 1234.5 shows as
                // "1,234.500" under an invariant-culture provider.
                numberFormat = "#,0." + new string(placeholderChar, scale.Value);
            }
            else
            {
                // Without a scale at most thirteen decimals are shown and trailing zeros are
                // dropped.
                numberFormat = "#,0.#############";
            }

            // Group and decimal separators come from the given format provider, not from the
            // current culture.
            return value.ToString(numberFormat, formatProvider);
        }
    }
}
