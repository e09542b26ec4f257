/*
 * Builds a field's metadata either from a name and type directly, or from a schema field
 * description that is checked against the field name and then copied in. While copying, the
 * schema's type name is turned into a FieldType. Suggested values or suggested types replace the
 * possible values, and the cardinality changes with them. An existing instance can be refreshed by
 * calling SetSchemaData again with a description of the same name. The result feeds
 * ObjectTypeDefinition, which links a type-status field to its status field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model.Widget.Property;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.Model.Data
{
    public class FieldDefinition : IFieldDefinition
    {
        #region Static

        /// <summary>
        /// Schema type names whose suggested values allow one pick; MigrateSuggestedValues matches
        /// them case-sensitively and sets ZeroToOne cardinality for them.
        /// </summary>
        private static readonly string[] _singleSuggestedDatabaseTypes =
        {
            "STRINGSUGGEST",
            "CURRENCYSUGGEST",
            "INTSUGGEST",
            "LONGSUGGEST",
            "DOUBLESUGGEST",
            "DECIMALSUGGEST"
        };

        /// <summary>
        /// Schema type names whose suggested values allow many picks; matching one of these gives
        /// ZeroToN cardinality.
        /// </summary>
        private static readonly string[] _multipleSuggestedDatabaseTypes =
        {
            "STRINGLISTSUGGEST"
        };

        #endregion

        public virtual FieldName FieldName { get; }
        public FieldType FieldType { get; set; }
        public CustomFieldType CustomFieldType { get; set; }
        public IFieldDefinition DelegatingFieldDefinition { get; set; }
        public ObjectType TargetObjectType { get; set; }
        public string LinkAttribute { get; set; }
        public string SourceRole { get; internal set; }
        public string TargetRole { get; internal set; }
        public string GuidField { get; internal set; }
        public string BackingField { get; internal set; }
        public string[] FieldsToSave { get; internal set; }
        public SummaryDefinition Summary { get; internal set; }
        public string CaptionFromField { get; internal set; }
        public ScriptProperty Script { get; internal set; }
        public FieldName SuggestionsProvidedBy { get; internal set; }
        public ScriptProperty[] Validations { get; internal set; }
        public ScriptProperty SuggestionScript { get; internal set; }
        public string DisplayName { get; set; }
        public string FieldTypeName { get; set; }
        public bool IsArray { get; internal set; }
        public FieldRight Right { get; set; }
        public bool IsDatabaseField { get; set; }
        public string Unit { get; set; }
        public int? MaximumLength { get; set; }
        public double? MaxValue { get; set; }
        public double? MinValue { get; set; }
        public IPossibleValueCollection PossibleValues { get; set; }
        public PossibleValueCardinality? PossibleValueCardinality { get; set; }
        public SuggestedTypes SuggestedTypes { get; internal set; }
        public IFieldDefinition TypeFieldDefinition { get; internal set; }
        public bool CustomValueAllowed { get; set; }

        /// <summary>
        /// Starts as an empty translation, so Caption is never null unless it is reassigned.
        /// </summary>
        public TranslationProperty Caption { get; internal set; } = new TranslationProperty(string.Empty);

        public AddressFieldRelation AddressFieldRelation { get; internal set; }
        public FormatOption? FormatOption { get; internal set; }
        public bool IsUserSensitive { get; internal set; }
        public int? Precision { get; set; }

        public DateTimeFormatOption DateTimeFormatOption { get; internal set; } = default(DateTimeFormatOption);

        public int? Scale { get; set; }
        public bool? SystemField { get; internal set; }
        public bool IsTimeStampAllowed { get; internal set; }
        public bool Updateable { get; internal set; }
        public bool Mandatory { get; set; }
        public bool Recommended { get; internal set; }
        public bool Hidden { get; internal set; }
        public bool Custom { get; internal set; }
        public string Suffix { get; internal set; }
        public Tree<StringTreeSuggestNodeDescription> SuggestedStringTree { get; private set; }

        /// <summary>
        /// Builds a field without schema data: IsDatabaseField stays false and all other metadata
        /// keeps its default until SetSchemaData runs.
        /// </summary>
        public FieldDefinition(FieldName fieldName, FieldType fieldType,
            CustomFieldType customFieldType = CustomFieldType.None)
        {
            FieldName = fieldName;
            FieldType = fieldType;
            CustomFieldType = customFieldType;
        }

        /// <summary>
        /// FieldName must be set before SetSchemaData, because CheckSchema compares against it.
        /// FieldTypeName is only known after the schema is applied, so the FieldType lookup comes
        /// last. It throws ArgumentException for an unknown type name, so no instance is created
        /// for such a field.
        /// </summary>
        public FieldDefinition(FieldDescription fieldDescription)
        {
            FieldName = fieldDescription.FieldName;

            CustomFieldType = CustomFieldType.None;

            SetSchemaData(fieldDescription);

            FieldType = GetFieldTypeFromFieldTypeName(FieldTypeName);
        }

        /// <summary>
        /// Can be called again on a live instance to refresh it; every schema-backed property is
        /// overwritten, and FieldType only changes when the new type name is recognised.
        /// </summary>
        public virtual void SetSchemaData(FieldDescription fieldSchemaDescription)
        {
            
            CheckSchema(fieldSchemaDescription);

            ApplySchemaData(fieldSchemaDescription);
        }

        private void CheckSchema(FieldDescription fieldSchemaDescription)
        {
            var fieldSchemaDescriptionFieldName = fieldSchemaDescription.FieldName;

            // The names are compared before anything is written, so a mismatching description
            // leaves the field untouched.
            if (fieldSchemaDescriptionFieldName != FieldName)
                throw new SchemaMismatchException((string) fieldSchemaDescriptionFieldName, (string) FieldName);
        }

        private void ApplySchemaData(FieldDescription fieldSchemaDescription)
        {
            DisplayName = fieldSchemaDescription.DisplayName;

            // The "ARRAY" check ignores case, but TryGetFieldType matches exactly, so the item or
            // field type name must be upper case to be recognised.
            IsArray = "ARRAY".Equals(fieldSchemaDescription.FieldTypeName, StringComparison.OrdinalIgnoreCase);

            // For arrays the element type stands in for the type name; for example, ARRAY with
            // item type STRING gives IsArray true, FieldTypeName "STRING" and FieldType String.
            if (IsArray)
            {
                FieldTypeName = fieldSchemaDescription.ItemTypeName;
            }
            else
            {
                FieldTypeName = fieldSchemaDescription.FieldTypeName;
            }

            // An unknown name leaves the current FieldType unchanged here, unlike the constructor
            // path, which throws.
            if (TryGetFieldType(FieldTypeName, out var schemaFieldType) && schemaFieldType != null)
            {
                FieldType = (FieldType)schemaFieldType;
            }

            MaximumLength = fieldSchemaDescription.MaximumLength;

            IsDatabaseField = true;

            var possibleValues = CreatePossibleValues(fieldSchemaDescription.PossibleValues);
            PossibleValues = possibleValues;
            // The schema cardinality is set first so that the two migrations below can override
            // it; suggested types run last and win when both apply.
            PossibleValueCardinality = fieldSchemaDescription.PossibleValueCardinality;

            MigrateSuggestedValues(possibleValues, fieldSchemaDescription);
            MigrateSuggestedTypes(possibleValues, fieldSchemaDescription);

            // Assigned after the migrations; IsTypeStatusSuggest reads this copy.
            SuggestedTypes = fieldSchemaDescription.SuggestedTypes;

            // Nullable schema flags default to false when absent; SystemField alone keeps its
            // null.
            CustomValueAllowed = fieldSchemaDescription.CustomValueAllowed ?? false;

            Right = fieldSchemaDescription.Right;

            MinValue = fieldSchemaDescription.MinValue;
            MaxValue = fieldSchemaDescription.MaxValue;

            FormatOption = fieldSchemaDescription.FormatOption;

            Precision = fieldSchemaDescription.Precision;

            // Depends on FieldType as set above. For date-time fields the precision number is read
            // as a DateTimeFormatOption. A null precision gives no format flags: date and time.
            if (FieldType == FieldType.DateTime)
            {
                DateTimeFormatOption = (DateTimeFormatOption?) Precision ?? default(DateTimeFormatOption);
            }

            Scale = fieldSchemaDescription.Scale;

            SystemField = fieldSchemaDescription.SystemField;

            Updateable = fieldSchemaDescription.Updateable ?? false;

            Mandatory = fieldSchemaDescription.Mandatory ?? false;

            Recommended = fieldSchemaDescription.Recommended ?? false;

            Hidden = fieldSchemaDescription.Hidden ?? false;

            Custom = fieldSchemaDescription.Custom ?? false;

            Suffix = fieldSchemaDescription.Suffix;

            SuggestedStringTree = fieldSchemaDescription.SuggestedStringTree;
        }

        /// <summary>
        /// Turns a missing mapping into an ArgumentException, which
        /// ObjectTypeDefinition.ExtendField catches to skip the field.
        /// </summary>
        private FieldType GetFieldTypeFromFieldTypeName(string fieldTypeName)
        {
            if (!TryGetFieldType(fieldTypeName, out var schemaFieldType) || schemaFieldType == null)
                throw new ArgumentException("Unknown field type: " + fieldTypeName);

            return (FieldType) schemaFieldType;
        }

        /// <summary>
        /// Maps a schema type name to its storage type. The suggest variants map to their base
        /// type, for example INTSUGGEST to Int. STRINGLISTSUGGEST, TYPESTATUSSUGGEST and
        /// SELECTIONVALUELIST all map to String. Any other name, including lower case or null,
        /// leaves fieldType null and returns false.
        /// </summary>
        private bool TryGetFieldType(string fieldTypeName, out FieldType? fieldType)
        {
            fieldType = null;

            switch (fieldTypeName)
            {
                case "BOOLEAN":
                    fieldType = FieldType.Boolean;
                    break;
                case "BYTES":
                    fieldType = FieldType.Bytes;
                    break;
                case "DATETIME":
                    fieldType = FieldType.DateTime;
                    break;
                case "DECIMAL":
                case "DECIMALSUGGEST":
                    fieldType = FieldType.Decimal;
                    break;
                case "DOUBLE":
                case "DOUBLESUGGEST":
                    fieldType = FieldType.Double;
                    break;
                case "INT":
                case "INTSUGGEST":
                    fieldType = FieldType.Int;
                    break;
                case "LONG":
                case "LONGSUGGEST":
                    fieldType = FieldType.Long;
                    break;
                case "STRING":
                case "STRINGSUGGEST":
                case "STRINGLISTSUGGEST":
                case "TYPESTATUSSUGGEST":
                case "SELECTIONVALUELIST":
                    fieldType = FieldType.String;
                    break;
                case "GGUID":
                    fieldType = FieldType.Gguid;
                    break;
                case "TEXT":
                    fieldType = FieldType.Text;
                    break;
                case "CURRENCY":
                case "CURRENCYSUGGEST":
                    fieldType = FieldType.Currency;
                    break;
                case "USERID":
                    fieldType = FieldType.UserId;
                    break;
                case "STRINGTREESUGGEST":
                    fieldType = FieldType.StringTreeSuggest;
                    break;
            }

            return fieldType != null;
        }

        /// <summary>
        /// Replaces the possible values with the suggested types and allows many picks. It returns
        /// when SuggestedTypes is null, or when the list is empty and the type is not
        /// TYPESTATUSSUGGEST. For TYPESTATUSSUGGEST an empty list still clears the values and sets
        /// ZeroToN.
        /// </summary>
        private void MigrateSuggestedTypes(LorleRix.DomainEntity.Schema.SelectionValueListFieldType.PossibleValues possibleValues, FieldDescription fieldSchemaDescription)
        {
            if (fieldSchemaDescription.SuggestedTypes == null)
                return;

            bool noSuggestionExists = !fieldSchemaDescription.SuggestedTypes.Any();

            if (noSuggestionExists && 
                (fieldSchemaDescription.FieldTypeName != "TYPESTATUSSUGGEST"))
                return;

            possibleValues.Clear();
            foreach (var suggestedType in fieldSchemaDescription.SuggestedTypes)
            {
                possibleValues.Add(suggestedType);
            }
            PossibleValueCardinality = LorleRix.DomainEntity.Schema.SelectionValueListFieldType.PossibleValueCardinality.ZeroToN;
        }

        /// <summary>
        /// Replaces the possible values with the suggested values when the raw schema type name is
        /// in exactly one of the two suggest lists. Single-suggest names such as INTSUGGEST get
        /// ZeroToOne, and STRINGLISTSUGGEST gets ZeroToN. Any other type name, or null suggested
        /// values, leaves the values and cardinality as the schema gave them.
        /// </summary>
        private void MigrateSuggestedValues(LorleRix.DomainEntity.Schema.SelectionValueListFieldType.PossibleValues possibleValues, FieldDescription fieldSchemaDescription)
        {
            bool isSingleSuggest = _singleSuggestedDatabaseTypes.Contains(fieldSchemaDescription.FieldTypeName);
            bool isMultipleSuggest = _multipleSuggestedDatabaseTypes.Contains(fieldSchemaDescription.FieldTypeName);

            if (fieldSchemaDescription.SuggestedValues == null)
                return;

            if ((isSingleSuggest && isMultipleSuggest) || (!isSingleSuggest && !isMultipleSuggest))
                return;

            possibleValues.Clear();
            foreach (var value in fieldSchemaDescription.SuggestedValues)
            {
                possibleValues.Add(value);
            }

            if (isSingleSuggest)
            {
                PossibleValueCardinality = LorleRix.DomainEntity.Schema.SelectionValueListFieldType.PossibleValueCardinality.ZeroToOne;
            }
            else
            {
                PossibleValueCardinality = LorleRix.DomainEntity.Schema.SelectionValueListFieldType.PossibleValueCardinality.ZeroToN;
            }
        }

        /// <summary>
        /// True only for a TYPESTATUSSUGGEST field that has at least one suggested type;
        /// ObjectTypeDefinition uses this to decide whether to link the status field to it.
        /// </summary>
        internal bool IsTypeStatusSuggest()
        {
            return (SuggestedTypes?.Any() == true) && (FieldTypeName == "TYPESTATUSSUGGEST");
        }

        /// <summary>
        /// A null collection yields the shared Empty value instead of a new instance.
        /// </summary>
        private LorleRix.DomainEntity.Schema.SelectionValueListFieldType.PossibleValues CreatePossibleValues(
            IEnumerable<IPossibleValue> possibleValueCollection)
        {
            if (possibleValueCollection == null)
                return LorleRix.DomainEntity.Schema.SelectionValueListFieldType.PossibleValues.Empty;

            return new LorleRix.DomainEntity.Schema.SelectionValueListFieldType.PossibleValues(possibleValueCollection);
        }
    }
}
