/*
 * Turns values into display text through four overloads: from a live field, a possible selection
 * value, a raw value, or a journal field value. Each accepts ValueFormatOptions flags, defaulting
 * to Default, and the optional data object or object type adds context to the formatting.
 */
using LorleRix.DomainEntity.Journal;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Formatting
{
    public interface IValueFormatterService
    {
        string Format(
            ICoreField field, ICoreDataObject coreDataObject = null, IFieldDefinition fieldDefinition = null,
            ValueFormatOptions options = ValueFormatOptions.Default);

        string Format(
            IPossibleValue possibleValue, IFieldDefinition fieldDefinition, ValueFormatOptions options = ValueFormatOptions.Default);

        /// <summary>
        /// The raw value is untyped, so the field definition is required here to interpret it.
        /// </summary>
        string Format(
            object value, IFieldDefinition fieldDefinition, ICoreDataObject coreDataObject = null, ObjectType objectType = null,
            ValueFormatOptions options = ValueFormatOptions.Default);

        string Format(
            JournalFieldValue journalFieldValue, IFieldDefinition fieldDefinition, ObjectType objectType = null,
            ValueFormatOptions options = ValueFormatOptions.Default);
    }
}
