/*
 * Extension helpers that classify field definitions and map them to CLR value types and default
 * values. Classification checks format-option flags, custom field types, or the field-type name,
 * which is compared ignoring case for the suggest and selection-list kinds. The private
 * GetFieldValueType switch is the shared base for all type lookups. Non-array fields use it
 * directly as their simple type, arrays wrap its result in IArrayValue<>, and GetDefaultFieldValue
 * builds defaults from the simple type.
 */
using System;
using System.Reflection;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;
using SelectionValueListFieldType = LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.Framework.Data
{
    public static class FieldDefinitionExtensions
    {
        public static bool IsDurationField(this IFieldDefinition fieldDefinition)
        {
            // True for a DURATION format flag, or for any field that IsDayPersonDay accepts, so
            // person-day fields also count as durations.
            return (fieldDefinition.FormatOption.HasValue && 
                    fieldDefinition.FormatOption.Value.HasFlag(FormatOption.DURATION)) ||
                fieldDefinition.IsDayPersonDay();
        }

        public static bool IsDayPersonDay(this IFieldDefinition fieldDefinition)
        {
            // Either person-day format flag qualifies, and the PersonDays custom type qualifies
            // even when no format option is set.
            return (fieldDefinition.FormatOption.HasValue && 
                    (fieldDefinition.FormatOption.Value.HasFlag(FormatOption.PERSONDAYSITD) ||
                     fieldDefinition.FormatOption.Value.HasFlag(FormatOption.PERSONDAYSCAS))) ||
                fieldDefinition.CustomFieldType == CustomFieldType.PersonDays;
        }

        public static bool IsUserField(this IFieldDefinition fieldDefinition)
        {
            // UserId fields always count; String fields count only with the User or
            // UserWithCustomValues custom type.
            return (fieldDefinition.FieldType == FieldType.UserId ||
                    (fieldDefinition.FieldType == FieldType.String &&
                     (fieldDefinition.CustomFieldType == CustomFieldType.User ||
                      fieldDefinition.CustomFieldType == CustomFieldType.UserWithCustomValues)));
        }

        /// <summary>
        /// ZeroToN and OneToN allow several values to be chosen; the other cardinalities allow
        /// at most one.
        /// </summary>
        public static bool CanSelectMultiplePossibleValues(this SelectionValueListFieldType.PossibleValueCardinality possibleValueCardinality)
        {
            return possibleValueCardinality == SelectionValueListFieldType.PossibleValueCardinality.ZeroToN ||
                   possibleValueCardinality == SelectionValueListFieldType.PossibleValueCardinality.OneToN;
        }

        /// <summary>
        /// ZeroToOne and ZeroToN allow no value to be chosen at all.
        /// </summary>
        public static bool CanBeEmpty(this SelectionValueListFieldType.PossibleValueCardinality possibleValueCardinality)
        {
            return possibleValueCardinality == SelectionValueListFieldType.PossibleValueCardinality.ZeroToOne ||
                   possibleValueCardinality == SelectionValueListFieldType.PossibleValueCardinality.ZeroToN;
        }
        
        public static Type GetSimpleValueType(this IFieldDefinition fieldDefinition)
        {
            // Array fields have no simple type; their element type is reached through
            // GetComplexValueType or GetArrayValueType instead.
            if ((fieldDefinition == null) || fieldDefinition.IsArray)
            {
                return null;
            }
            return fieldDefinition.GetFieldValueType();
        }
        
        public static Type GetComplexValueType(this IFieldDefinition fieldDefinition)
        {
            // Checks run in order, so an array field yields IArrayValue of its element type even
            // when it also has a cardinality. A Link element maps to null, so a Link array gives
            // null rather than ILinkValue.
            if ((fieldDefinition != null) && fieldDefinition.IsArray)
            {
                var fieldValueType = fieldDefinition.GetFieldValueType();
                if (fieldValueType == null)
                {
                    return null;
                }
                return typeof(IArrayValue<>).MakeGenericType(fieldValueType);
            }

            if (((fieldDefinition != null) && (fieldDefinition.PossibleValueCardinality != null)))
            {
                return typeof(ISuggestedValue);
            }

            if ((fieldDefinition != null) && (fieldDefinition.FieldType == FieldType.Link))
            {
                return typeof(ILinkValue);
            }

            return null;
        }

        public static Type GetArrayValueType(this IFieldDefinition fieldDefinition)
        {
            if ((fieldDefinition != null) && fieldDefinition.IsArray)
            {
                return fieldDefinition.GetFieldValueType();
            }

            return null;
        }
        
        private static Type GetFieldValueType(this IFieldDefinition fieldDefinition)
        {
            // Value types come back nullable so that an unset value fits. Bytes shares string with
            // String and Text, while Link and unlisted types have no mapping.
            switch (fieldDefinition.FieldType)
            {
                case FieldType.Boolean:
                    return typeof(bool?);
                case FieldType.DateTime:
                    return typeof(DateTime?);
                case FieldType.Decimal:
                case FieldType.Currency:
                    return typeof(decimal?);
                case FieldType.Int:
                case FieldType.UserId:
                    return typeof(int?);
                case FieldType.Long:
                    return typeof(long?);
                case FieldType.String:
                case FieldType.Text:
                case FieldType.Bytes:
                    return typeof(string);
                case FieldType.Link:
                    return null;
                default:
                    return null;
            }
        }

        public static object GetDefaultFieldValue(this IFieldDefinition fieldDefinition, bool preferNonNullDefaultValue = false)
        {
            // Array fields and fields without a mapped type default to null.
            var fieldValueType = fieldDefinition.GetSimpleValueType();
            if (fieldValueType == null)
            {
                return null;
            }
            // UserId fields default to null even though they map to int?, regardless of
            // preferNonNullDefaultValue.
            if (fieldDefinition.FieldType == FieldType.UserId)
            {
                return null;
            }
            // Bytes fields skip the empty string even though they map to string. They end in the
            // final null because string is not a value type.
            if (fieldValueType == typeof(string) && fieldDefinition.FieldType != FieldType.Bytes)
            {
                return string.Empty;
            }
            if (preferNonNullDefaultValue)
            {
                fieldValueType = fieldValueType.GetNonNullableType();
            }
            // Example: an Int field maps to int?, and Activator.CreateInstance on a nullable type
            // returns null. So the default is null unless preferNonNullDefaultValue first replaces
            // the type through GetNonNullableType; an int type then gives 0.
            if (fieldValueType.GetTypeInfo().IsValueType)
            {
                return Activator.CreateInstance(fieldValueType);
            }
            return null;
        }

        public static bool IsStringListSuggestField(this IFieldDefinition fieldDefinition)
        {
            // Matches on the field-type name rather than on FieldType, ignoring case; a null
            // definition yields false.
            return "STRINGLISTSUGGEST".Equals(fieldDefinition?.FieldTypeName, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsSelectionValueListField(this IFieldDefinition fieldDefinition)
        {
            return "SELECTIONVALUELIST".Equals(fieldDefinition?.FieldTypeName, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsStringTreeSuggestionField(this IFieldDefinition fieldDefinition)
        {
            return "STRINGTREESUGGEST".Equals(fieldDefinition?.FieldTypeName, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsCurrencyListField(this IFieldDefinition fieldDefinition)
        {
            // A currency list is a String field with the Currency custom type, which is different
            // from FieldType.Currency, a decimal field.
            return fieldDefinition.FieldType == FieldType.String && fieldDefinition.CustomFieldType == CustomFieldType.Currency;
        }
    }
}
