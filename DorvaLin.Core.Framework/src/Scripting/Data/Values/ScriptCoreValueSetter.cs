/*
 * Writes a script value into a field by converting it with ScriptValueConverter to the CLR type
 * that matches the field type, then passing it to the subclass's typed SetValue.
 */
using System;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Data.Values
{
    public abstract class ScriptCoreValueSetter
    {
        protected abstract FieldType FieldType { get; }

        protected abstract void SetValue<T>(T value);

        public void SetObjectValue(object value)
        {
            // Types without a case, such as Bytes, fall through the switch, so the value is
            // dropped without a write or an error.
            switch (FieldType)
            {
                case FieldType.Boolean:
                    SetValue((bool?) ScriptValueConverter.ConvertValue(value, typeof(bool?)));
                    break;

                case FieldType.DateTime:
                    SetValue((DateTime?) ScriptValueConverter.ConvertValue(value, typeof(DateTime?)));
                    break;

                case FieldType.Decimal:
                case FieldType.Currency:
                    // Decimal and Currency share the decimal? conversion, as String and
                    // Suggestions share the string one.
                    SetValue((decimal?) ScriptValueConverter.ConvertValue(value, typeof(decimal?)));
                    break;

                case FieldType.Double:
                    // Double is written as double?, while the getter reads this type as decimal?
                    // and converts it.
                    SetValue((double?) ScriptValueConverter.ConvertValue(value, typeof(double?)));
                    break;

                case FieldType.Int:
                    SetValue((int?) ScriptValueConverter.ConvertValue(value, typeof(int?)));
                    break;

                case FieldType.Long:
                    SetValue((long?) ScriptValueConverter.ConvertValue(value, typeof(long?)));
                    break;

                case FieldType.Gguid:
                    SetValue((LorleRix.DomainEntity.GUID) ScriptValueConverter.ConvertValue(value, typeof(LorleRix.DomainEntity.GUID)));
                    break;

                case FieldType.String:
                case FieldType.Suggestions:
                    SetValue((string) ScriptValueConverter.ConvertValue(value, typeof(string)));
                    break;
            }
        }
    }
}
