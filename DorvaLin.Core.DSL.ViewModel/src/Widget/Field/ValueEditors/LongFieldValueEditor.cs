/*
 * Whole-number editor for long fields, with the same parsing steps as the int editor but a 64-bit
 * range. Text that is not a plain integer is read as a decimal and truncated toward zero.
 */
using System;
using System.Globalization;
using DorvaLin.Core.Base.Interface.DeviceInfo;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ValueEditors
{
    public class LongFieldValueEditor : NumericFieldValueEditorBase<long>
    {
        public override FieldValueEditorInputType InputType
        {
            get
            {
                return FieldValueEditorInputType.WholeNumber;
            }
        }

        public LongFieldValueEditor(IDeviceInfoProvider deviceInfoProvider, Func<long?> getCurrentValueFunc, 
            Func<Model.Data.IFieldDefinition> getFieldDefinitionFunc)
            : base(deviceInfoProvider, getCurrentValueFunc, getFieldDefinitionFunc)
        {
        }

        protected override bool TryConvertFromEditorValue(string editorValue, IFormatProvider formatProvider, out long? value)
        {
            value = null;

            // Tried first so that ordinary integer text up to the full long range converts
            // exactly, without passing through decimal.
            if (long.TryParse(editorValue, NumberStyles.Integer, formatProvider, out long number))
            {
                value = number;

                return true;
            }

            // Covers text with a fraction or exponent: "7.99" becomes 7 and "2.5e1" becomes 25.
            if (decimal.TryParse(editorValue, NumberStyles.Float, formatProvider, out decimal decimalValue))
            {
                try
                {
                    // Results beyond long range throw OverflowException, which turns into a
                    // rejected conversion rather than an error.
                    value = Convert.ToInt64(Math.Truncate(decimalValue));

                    return true;
                }
                catch (OverflowException)
                {
                    return false;
                }
            }

            return false;
        }

        protected override string ConvertToEditorValue(long value, IFormatProvider formatProvider)
        {
            return value.ToString(formatProvider);
        }
    }
}
