/*
 * Read-only description of one field of an object type. It covers identity and type, links to
 * other types through roles, guid and backing fields, captions and scripts, suggestions, value
 * limits, formatting, rights and flags such as Mandatory and Hidden. Other field definitions can
 * be reached through DelegatingFieldDefinition and TypeFieldDefinition. Optional numeric limits,
 * such as MaximumLength, Precision, Scale, MinValue and MaxValue, are nullable, so a missing limit
 * can be told apart from zero.
 */
using VelreRa.Util;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Data
{
    public interface IFieldDefinition
    {
        FieldName FieldName { get; }
        FieldType FieldType { get; }
        CustomFieldType CustomFieldType { get; }
        /// <summary>
        /// Returns another IFieldDefinition, so field definitions can form a chain.
        /// </summary>
        IFieldDefinition DelegatingFieldDefinition { get; }

        ObjectType TargetObjectType { get; }

        string LinkAttribute { get; }

        string SourceRole { get; }

        string TargetRole { get; }

        string GuidField { get; }

        string BackingField { get; }

        /// <summary>
        /// An array of field names rather than a single name.
        /// </summary>
        string[] FieldsToSave { get; }

        SummaryDefinition Summary { get; }

        string CaptionFromField { get; }

        TranslationProperty Caption { get; }

        ScriptProperty Script { get; }

        FieldName SuggestionsProvidedBy { get; }

        Tree<StringTreeSuggestNodeDescription> SuggestedStringTree { get; }

        /// <summary>
        /// Several validation scripts can apply, unlike the single Script and SuggestionScript.
        /// </summary>
        ScriptProperty[] Validations { get; }

        ScriptProperty SuggestionScript { get; }

        string DisplayName { get; }

        string FieldTypeName { get; }

        bool IsArray { get; }

        FieldRight Right { get; }

        bool IsDatabaseField { get; }

        string Unit { get; }

        int? MaximumLength { get; }

        double? MaxValue { get; }

        double? MinValue { get; }

        IPossibleValueCollection PossibleValues { get; }
        /// <summary>
        /// Nullable, so a field can carry possible values without a stated cardinality.
        /// </summary>
        PossibleValueCardinality? PossibleValueCardinality { get; }

        SuggestedTypes SuggestedTypes { get; }

        IFieldDefinition TypeFieldDefinition { get; }

        AddressFieldRelation AddressFieldRelation { get; }

        bool CustomValueAllowed { get; }
        FormatOption? FormatOption { get; }

        bool IsUserSensitive { get; }

        int? Precision { get; }

        int? Scale { get; }

        DateTimeFormatOption DateTimeFormatOption { get; }

        bool IsTimeStampAllowed { get; }

        bool Updateable { get; }

        bool Mandatory { get; }
        bool Recommended { get; }

        bool Hidden { get; }

        bool Custom { get; }

        string Suffix { get; }
    }
}
