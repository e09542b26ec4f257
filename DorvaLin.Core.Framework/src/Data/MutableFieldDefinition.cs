/*
 * Exposes another field definition through the same interface while letting a few values be
 * overridden locally. Most properties simply forward to the wrapped definition. Field type, unit,
 * precision, scale, custom field type, possible values, cardinality and date-time format first
 * check a local backing field and fall back to the wrapped value when it is null. Only the
 * possible-values, cardinality and date-time-format setters notify the optional core field.
 * ExecuteWithValueChangesSuppressed silences those notifications for the length of one action.
 */
using System;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
    public class MutableFieldDefinition : IFieldDefinition
    {

        /// <summary>
        /// The override backing fields use null to mean "not overridden", so each getter falls back
        /// to the wrapped definition until a value is assigned.
        /// </summary>
        private FieldType? _fieldType;

        private string _unit;

        private int? _precision;

        private int? _scale;

        private CustomFieldType? _customFieldType;

        private LorleRix.DomainEntity.Schema.SelectionValueListFieldType.IPossibleValueCollection _possibleValues;

        private LorleRix.DomainEntity.Schema.SelectionValueListFieldType.PossibleValueCardinality? _possibleValueCardinality;

        private LorleRix.DomainEntity.DateTimeFormatOption? _dateTimeFormatOption;

        /// <summary>
        /// Optional target for change notifications. When it is null, TriggerValueChanged does
        /// nothing.
        /// </summary>
        private readonly ICoreField _coreField;

        /// <summary>
        /// While true, TriggerValueChanged returns early. Only ExecuteWithValueChangesSuppressed
        /// sets it.
        /// </summary>
        private bool _valueChangesSuppressed;

        public FieldName FieldName => WrappedFieldDefinition.FieldName;

        public IFieldDefinition DelegatingFieldDefinition => WrappedFieldDefinition.DelegatingFieldDefinition;

        public ObjectType TargetObjectType => WrappedFieldDefinition.TargetObjectType;

        public string LinkAttribute => WrappedFieldDefinition.LinkAttribute;

        public string SourceRole => WrappedFieldDefinition.SourceRole;

        public string TargetRole => WrappedFieldDefinition.TargetRole;

        public string GuidField => WrappedFieldDefinition.GuidField;

        public string BackingField => WrappedFieldDefinition.BackingField;

        public string[] FieldsToSave => WrappedFieldDefinition.FieldsToSave;

        public SummaryDefinition Summary => WrappedFieldDefinition.Summary;

        public TranslationProperty Caption => WrappedFieldDefinition.Caption;

        public string CaptionFromField => WrappedFieldDefinition.CaptionFromField;

        public ScriptProperty Script => WrappedFieldDefinition.Script;

        public FieldName SuggestionsProvidedBy => WrappedFieldDefinition.SuggestionsProvidedBy;

        /// <summary>
        /// These two use a null-conditional access and return null when no definition is wrapped.
        /// The other forwarders dereference the wrapped definition directly.
        /// </summary>
        public ScriptProperty[] Validations => WrappedFieldDefinition?.Validations;

        public ScriptProperty SuggestionScript => WrappedFieldDefinition?.SuggestionScript;

        public string DisplayName => WrappedFieldDefinition.DisplayName;

        public string FieldTypeName => WrappedFieldDefinition.FieldTypeName;

        public bool IsArray => WrappedFieldDefinition.IsArray;

        public FieldRight Right => WrappedFieldDefinition.Right;

        public bool IsDatabaseField => WrappedFieldDefinition.IsDatabaseField;

        public int? MaximumLength => WrappedFieldDefinition.MaximumLength;

        public double? MaxValue => WrappedFieldDefinition.MaxValue;

        public double? MinValue => WrappedFieldDefinition.MinValue;

        public LorleRix.DomainEntity.Schema.SelectionValueListFieldType.SuggestedTypes SuggestedTypes => WrappedFieldDefinition.SuggestedTypes;

        public IFieldDefinition TypeFieldDefinition => WrappedFieldDefinition.TypeFieldDefinition;

        public bool CustomValueAllowed => WrappedFieldDefinition.CustomValueAllowed;

        public AddressFieldRelation AddressFieldRelation => WrappedFieldDefinition.AddressFieldRelation;

        public LorleRix.DomainEntity.Schema.FormatOption? FormatOption => WrappedFieldDefinition.FormatOption;

        public bool IsUserSensitive => WrappedFieldDefinition.IsUserSensitive;

        public bool IsTimeStampAllowed => WrappedFieldDefinition.IsTimeStampAllowed;

        public bool Updateable => WrappedFieldDefinition.Updateable;

        public bool Mandatory => WrappedFieldDefinition.Mandatory;

        public bool Recommended => WrappedFieldDefinition.Recommended;

        public bool Hidden => WrappedFieldDefinition.Hidden;

        public bool Custom => WrappedFieldDefinition.Custom;

        public string Suffix => WrappedFieldDefinition.Suffix;

        public FieldType FieldType
        {
            // The setter takes a non-nullable value, so once assigned the override cannot be
            // turned back into a fallback through this property.
            get { return _fieldType ?? WrappedFieldDefinition.FieldType; }
            set { _fieldType = value; }
        }

        public string Unit
        {
            // Assigning null does not yield a null unit. It restores the fallback, so the getter
            // returns the wrapped unit again.
            get { return _unit ?? WrappedFieldDefinition.Unit; }
            set { _unit = value; }
        }

        public int? Precision
        {
            // Example: if the wrapped precision is 10 and Precision = 4 is set, the getter returns
            // 4. Setting Precision = null then returns 10 again, not null.
            get { return _precision ?? WrappedFieldDefinition.Precision; }
            set { _precision = value; }
        }

        public int? Scale
        {
            get { return _scale ?? WrappedFieldDefinition.Scale; }
            set { _scale = value; }
        }

        public CustomFieldType CustomFieldType
        {
            get { return _customFieldType ?? WrappedFieldDefinition.CustomFieldType; }
            set { _customFieldType = value; }
        }

        public LorleRix.DomainEntity.Schema.SelectionValueListFieldType.IPossibleValueCollection PossibleValues
        {
            get { return _possibleValues ?? WrappedFieldDefinition.PossibleValues; }
            set
            {
                _possibleValues = value;
                // The notification comes after the new value is stored, so listeners that read
                // PossibleValues see the override.
                TriggerValueChanged();
            }
        }

        public LorleRix.DomainEntity.Schema.SelectionValueListFieldType.PossibleValueCardinality? PossibleValueCardinality
        {
            get { return _possibleValueCardinality ?? WrappedFieldDefinition.PossibleValueCardinality; }
            set
            {
                _possibleValueCardinality = value;
                TriggerValueChanged();
            }
        }

        public DateTimeFormatOption DateTimeFormatOption
        {
            get { return _dateTimeFormatOption ?? WrappedFieldDefinition.DateTimeFormatOption; }
            set
            {
                _dateTimeFormatOption = value;
                TriggerValueChanged();
            }
        }

        public VelreRa.Util.Tree<LorleRix.DomainEntity.Schema.StringTreeSuggestNodeDescription> SuggestedStringTree => WrappedFieldDefinition.SuggestedStringTree;

        /// <summary>
        /// The definition all non-overridden members delegate to, fixed at construction.
        /// </summary>
        internal IFieldDefinition WrappedFieldDefinition { get; }

        /// <summary>
        /// The core field may be left null when no change notifications are wanted.
        /// </summary>
        public MutableFieldDefinition(IFieldDefinition fieldDefinition, ICoreField coreField = null)
        {
            WrappedFieldDefinition = fieldDefinition;
            _coreField = coreField;
        }

        /// <summary>
        /// Setters called inside the action update their values without notifying the core field.
        /// </summary>
        public void ExecuteWithValueChangesSuppressed(Action action)
        {
            _valueChangesSuppressed = true;
            try
            {
                action.Invoke();
            }
            finally
            {
                // The flag is cleared in finally, so an exception thrown by the action does not
                // leave notifications switched off.
                _valueChangesSuppressed = false;
            }
        }

        private void TriggerValueChanged()
        {
            if (_valueChangesSuppressed)
            {
                return;
            }

            _coreField?.TriggerValueChanged();
        }
    }
}
