/*
 * Whole-number editor for int fields that parses and formats with the culture supplied by the
 * numeric base. Parsing tries a plain integer first, then falls back to a decimal whose fractional
 * part is dropped.
 */
using System;
using System.Globalization;
using DorvaLin.Core.Base.Interface.DeviceInfo;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ValueEditors
{
    public class IntegerFieldValueEditor : NumericFieldValueEditorBase<int>
    {
        public override FieldValueEditorInputType InputType
        {
            get
            {
                return FieldValueEditorInputType.WholeNumber;
            }
        }

        public IntegerFieldValueEditor(IDeviceInfoProvider deviceInfoProvider, Func<int?> getCurrentValueFunc, 
            Func<Model.Data.IFieldDefinition> getFieldDefinitionFunc)
            : base(deviceInfoProvider, getCurrentValueFunc, getFieldDefinitionFunc)
        {
        }

        protected override bool TryConvertFromEditorValue(string editorValue, IFormatProvider formatProvider, out int? value)
        {
            value = null;

            // NumberStyles.Integer allows surrounding whitespace and a leading sign, but no
            // decimal point, group separator or exponent.
            if (int.TryParse(editorValue, NumberStyles.Integer, formatProvider, out int number))
            {
                value = number;

                return true;
            }

            // Float style also takes a decimal point and an exponent: "12.9" gives 12, "-3.7"
            // gives -3 and "1e3" gives 1000.
            if (decimal.TryParse(editorValue, NumberStyles.Float, formatProvider, out decimal decimalValue))
            {
                try
                {
                    // Truncated values outside int range, such as 3000000000, make Convert throw,
                    // and the input is rejected.
                    value = Convert.ToInt32(Math.Truncate(decimalValue));

                    return true;
                }
                catch (OverflowException)
                {
                    return false;
                }
            }

            return false;
        }

        protected override string ConvertToEditorValue(int value, IFormatProvider formatProvider)
        {
            return value.ToString(formatProvider);
        }
    }
}
