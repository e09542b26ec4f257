/*
 * Holds the schema metadata for one field: its type names, rights, value constraints, suggestion
 * data and flags. The constructor copies every argument into a property and applies no defaults,
 * so a null nullable argument stays null on the property. The three naming properties have
 * internal setters and can still be changed inside the assembly after construction, while all the
 * others are fixed once built. Schema collects these descriptions and looks them up by FieldName.
 */
using VelreRa.Util;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace LorleRix.DomainEntity.Schema
{
    public class FieldDescription
    {
        /// <summary>
        /// Schema uses this value as the dictionary key when it stores the description, so changing
        /// it later does not move an entry that is already stored.
        /// </summary>
        public FieldName FieldName { get; internal set; }

        public string FieldTypeName { get; internal set; }

        public string ItemTypeName { get; internal set; }

        public string DisplayName { get; }

        public FieldRight Right { get; }

        public IPossibleValueCollection PossibleValues { get; }

        public PossibleValueCardinality? PossibleValueCardinality { get; }

        public SuggestedValues SuggestedValues { get; }

        public SuggestedTypes SuggestedTypes { get; }

        public bool? CustomValueAllowed { get; }

        public int? MaximumLength { get; }

        public double? MaxValue { get; }

        public double? MinValue { get; }

        public FormatOption FormatOption { get; }

        public int? Precision { get; }

        public int? Scale { get; }

        public bool? SystemField { get; }

        public bool? Updateable { get; }

        public bool? Mandatory { get; }

        public bool? Recommended { get; }

        public bool? Hidden { get; }

        public bool? Custom { get; }

        public string Suffix { get; }

        public Tree<StringTreeSuggestNodeDescription> SuggestedStringTree { get; }

        public FieldDescription(
            FieldName fieldName,
            string fieldTypeName,
            string itemTypeName,
            string displayName,
            FieldRight right,
            IPossibleValueCollection possibleValues,
            PossibleValueCardinality? possibleValueCardinality,
            SuggestedValues suggestedValues,
            SuggestedTypes suggestedTypes,
            bool? customValueAllowed,
            int? maximumLength,
            double? minValue,
            double? maxValue,
            FormatOption formatOption,
            int? precision,
            int? scale,
            bool? systemField,
            bool? updateable,
            bool? mandatory,
            bool? recommended,
            bool? hidden,
            bool? custom,
            string suffix,
            Tree<StringTreeSuggestNodeDescription> suggestedStringTree)
        {
            // The constructor takes minValue before maxValue, the reverse of the property order,
            // so callers passing arguments by position must keep that order.
            FieldName = fieldName;
            // The name is upper-cased with the invariant culture so later comparisons do not
            // depend on case or locale, e.g. "string" is stored as "STRING"; a null name stays
            // null.
            FieldTypeName = fieldTypeName?.ToUpperInvariant();
            // Same normalisation as the field type name, and null is kept as null.
            ItemTypeName = itemTypeName?.ToUpperInvariant();
            DisplayName = displayName;
            Right = right;
            PossibleValues = possibleValues;
            PossibleValueCardinality = possibleValueCardinality;
            SuggestedValues = suggestedValues;
            SuggestedTypes = suggestedTypes;
            CustomValueAllowed = customValueAllowed;
            MaximumLength = maximumLength;
            MaxValue = maxValue;
            MinValue = minValue;
            // The remaining assignments store each value unchanged, with no range or consistency
            // check such as MinValue not exceeding MaxValue.
            FormatOption = formatOption;
            Precision = precision;
            Scale = scale;
            SystemField = systemField;
            Updateable = updateable;
            Mandatory = mandatory;
            Recommended = recommended;
            Hidden = hidden;
            Custom = custom;
            Suffix = suffix;
            SuggestedStringTree = suggestedStringTree;
        }
    }
}
