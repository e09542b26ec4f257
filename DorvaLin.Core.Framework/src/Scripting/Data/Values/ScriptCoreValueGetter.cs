/*
 * Converts a field's stored value into the form scripts receive; subclasses supply only the field
 * definition and a typed read, and GetObjectValue picks the read type from that definition.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Scripting.Data.Field;
using static DorvaLin.Core.Framework.Scripting.Interop.ScriptValues;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.Framework.Scripting.Data.Values
{
    public abstract class ScriptCoreValueGetter
    {
        protected abstract IFieldDefinition FieldDefinition { get; }

        protected abstract T GetValue<T>();

        public object GetObjectValue()
        {
            // Selection value list fields are checked before the field type and always yield an
            // array: the stored string is matched against the possible values by database value,
            // giving an empty array when nothing matches and a one-element array otherwise.
            if (FieldDefinition.IsSelectionValueListField())
            {
                var value = GetValue<string>();

                var possibleValue = FieldDefinition.PossibleValues.FindByDatabaseValue(value);
                if (possibleValue == null)
                {
                    return System.Array.Empty<ScriptPossibleValue>();
                }

                return new[] {new ScriptPossibleValue(possibleValue)};
            }

            switch (FieldDefinition.FieldType)
            {
                case FieldType.Boolean:
                    // Null and false both come out as false, so scripts never see a null boolean.
                    return GetValue<bool?>() == true;

                case FieldType.DateTime:
                    return GetValue<System.DateTime?>();

                case FieldType.Decimal:
                case FieldType.Currency:
                    var decimalValue = GetValue<decimal?>();
                    if (decimalValue == null)
                    {
                        return null;
                    }

                    return new BigNumberValue(decimalValue.Value);

                case FieldType.Double:
                    // Double fields are read as decimal and then converted, e.g. 2.5m becomes 2.5;
                    // null stays null.
                    var doubleValue = GetValue<decimal?>();
                    return doubleValue == null ? (double?)null : System.Convert.ToDouble(doubleValue.Value);

                case FieldType.Gguid:
                    return GetValue<LorleRix.DomainEntity.GUID>();

                case FieldType.Int:
                    return GetValue<int?>();

                case FieldType.Long:
                    return GetValue<long?>();

                case FieldType.String:
                    return GetValue<string>();

                case FieldType.Suggestions:
                    // Unlike String, a null Suggestions value becomes an empty string.
                    return GetValue<string>() ?? string.Empty;

                // Bytes and any unlisted type give null.
                case FieldType.Bytes:
                    return null;

                default:
                    return null;
            }
        }
    }
}
