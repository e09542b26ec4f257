/*
 * Holds the caption, description and icon field bindings for a summary, plus a strict flag. A
 * second constructor wraps plain field names into scriptable properties.
 */
using DorvaLin.Core.DSL.Model.Widget.Property;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Data
{
    public class SummaryDefinition
    {
        public ScriptableProperty<FieldName> Caption { get; }
        public ScriptableProperty<FieldName> Description { get; }
        public ScriptableProperty<FieldName> Icon { get; }
        public bool Strict { get; }

        public SummaryDefinition(ScriptableProperty<FieldName> caption = null, ScriptableProperty<FieldName> description = null, ScriptableProperty<FieldName> icon = null, bool strict = false)
        {
            Caption = caption;
            Description = description;
            Icon = icon;
            Strict = strict;
        }

        /// <summary>
        /// Each field name goes through CreatePropertyFromFieldName, so an omitted or empty name
        /// leaves that binding null.
        /// </summary>
        public SummaryDefinition(FieldName caption, FieldName description = null, FieldName icon = null, bool strict = false) : this(CreatePropertyFromFieldName(caption), CreatePropertyFromFieldName(description), CreatePropertyFromFieldName(icon), strict)
        {
        }

        private static ScriptableProperty<FieldName> CreatePropertyFromFieldName(FieldName fieldName)
        {
            // FieldName is used as a string here. Null and empty names both give null instead of a
            // property holding an empty name.
            if (!string.IsNullOrEmpty(fieldName))
            {
                return new ScriptableProperty<FieldName>(fieldName);
            }
            return null;
        }
    }
}
