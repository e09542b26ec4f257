/*
 * Resolves which field or script supplies an object's caption, description and icon by merging
 * several summary definitions in priority order. The factory methods set that order: an override
 * first if one is given, then the object type's own summary, then a built-in fallback. Hardcoded
 * configurations use a single definition and no object type. The constructor fills each
 * still-empty slot from the first definition that sets it and stops at a strict definition.
 * SummaryItemConfiguration holds one slot as either a script or a plain field name and reports the
 * fields it reads, which the configuration unions into ReferencedFields.
 */
using System.Collections.Generic;
using System.Linq;

using VelreRa.Extensions;

using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Scripting.Data;

using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
    public class SummaryConfiguration
    {
        /// <summary>
        /// Built with no object type and no definitions, so all three slots stay empty and
        /// Deactivated is null.
        /// </summary>
        internal static SummaryConfiguration Empty { get; } = new SummaryConfiguration(null);

        /// <summary>
        /// Must stay declared above Fallback, because static initializers run in text order;
        /// otherwise Fallback would be built from a null definition and end up empty. Being
        /// non-strict, it only fills slots that earlier definitions left empty.
        /// </summary>
        private static readonly SummaryDefinition FallbackDefinition = new SummaryDefinition(FieldNames.Keyword, null, FieldNames.DefaultIcon, false);

        public static SummaryConfiguration Fallback { get; } = CreateHardcoded(FallbackDefinition);

        public static SummaryConfiguration Create(IObjectTypeDefinition objectTypeDefinition)
        {
            // A null definition gives a null type and a null summary, and the constructor skips
            // the null summary, so only the fallback applies.
            return new SummaryConfiguration(objectTypeDefinition?.ObjectType, objectTypeDefinition?.Summary, FallbackDefinition);
        }

        public static SummaryConfiguration CreateWithOverride(IObjectTypeDefinition objectTypeDefinition, SummaryDefinition overrideSummaryDefinition)
        {
            // The override wins slot by slot. A slot it leaves null falls through to the type's
            // summary and then to the fallback, unless a strict definition ends the chain first.
            return new SummaryConfiguration(objectTypeDefinition?.ObjectType, overrideSummaryDefinition, objectTypeDefinition?.Summary, FallbackDefinition);
        }

        public static SummaryConfiguration CreateHardcoded(SummaryDefinition summaryDefinition)
        {
            return new SummaryConfiguration(null, summaryDefinition);
        }
        
        public static SummaryConfiguration CreateHardcoded(FieldName caption, FieldName description, FieldName icon)
        {
            return new SummaryConfiguration(null, new SummaryDefinition(caption, description, icon, strict: false));
        }

        public SummaryItemConfiguration Caption { get; }
        
        public SummaryItemConfiguration Description { get; }
        
        public SummaryItemConfiguration Icon { get; }

        public FieldName Deactivated { get; }

        public IEnumerable<FieldName> ReferencedFields => GetReferencedFields();

        internal SummaryConfiguration(ObjectType objectType, params SummaryDefinition[] summaryDefinitions)
        {
            Caption = SummaryItemConfiguration.Empty;
            Description = SummaryItemConfiguration.Empty;
            Icon = SummaryItemConfiguration.Empty;

            // Only address types get a Deactivated field; it is added to ReferencedFields but
            // fills no slot.
            Deactivated = objectType?.Name == ObjectTypeNames.Address ? FieldNames.Address.Deactivated : null;
            
            // Iterate through all summary definitions. A summary definition that isn't strict will overwrite empty values with its own settings.
            // However, every specified setting in a stricter summary definition is used as is, even if overwritten by a less strict summary definition.
            foreach (var summaryDefinition in summaryDefinitions)
            {
                if (summaryDefinition == null)
                {
                    continue;
                }

                if (summaryDefinition.Caption != null && Caption.IsEmpty)
                {
                    Caption = new SummaryItemConfiguration(summaryDefinition.Caption);
                }

                if (summaryDefinition.Description != null && Description.IsEmpty)
                {
                    Description = new SummaryItemConfiguration(summaryDefinition.Description);
                }

                if (summaryDefinition.Icon != null && Icon.IsEmpty)
                {
                    Icon = new SummaryItemConfiguration(summaryDefinition.Icon);
                }

                // Example: the override sets only Caption and is not strict; the type summary sets
                // Caption and Description and is strict; the fallback sets Caption and Icon.
                // Caption comes from the override and Description from the type summary, and the
                // loop breaks there, so Icon stays empty even though the fallback has one.
                if (summaryDefinition.Strict)
                {
                    break;
                }
            }
        }

        private IEnumerable<FieldName> GetReferencedFields()
        {
            // Union drops duplicates, so a field used by several slots appears once; the sequence
            // is rebuilt and evaluated again on every ReferencedFields access.
            var result = Caption.ReferencedFieldNames.Union(Description.ReferencedFieldNames).Union(Icon.ReferencedFieldNames);
            if (Deactivated != null)
            {
                result = result.Union(Deactivated.Yield());
            }
            return result;
        }
    }

    public class SummaryItemConfiguration
    {
        /// <summary>
        /// Built with a null field name, so IsEmpty is true; the configuration constructor starts
        /// every slot from this shared instance.
        /// </summary>
        internal static SummaryItemConfiguration Empty { get; } = new SummaryItemConfiguration((FieldName)null);

        public bool Scripted => Script != null;
        
        public ScriptProperty Script { get; }
        
        public FieldName FieldName { get; }

        public IEnumerable<FieldName> ReferencedFieldNames => GetReferencedFieldNames();

        /// <summary>
        /// A slot counts as empty only when it has neither a script nor a non-empty field name; the
        /// configuration constructor uses this to decide whether a later definition may fill the
        /// slot.
        /// </summary>
        public bool IsEmpty => Script == null && string.IsNullOrEmpty(FieldName);

        internal SummaryItemConfiguration(ScriptableProperty<FieldName> fieldProperty)
        {
            // A missing property leaves both Script and FieldName null, which gives an empty item.
            if (fieldProperty == null)
            {
                return;
            }

            // The script takes precedence, so a non-null property sets exactly one of Script and
            // FieldName.
            if (fieldProperty.ContainsScript)
            {
                Script = fieldProperty.Script;
            }
            else
            {
                FieldName = fieldProperty.StaticValue;
            }
        }

        internal SummaryItemConfiguration(FieldName fieldName)
        {
            FieldName = fieldName;
        }

        private IEnumerable<FieldName> GetReferencedFieldNames()
        {
            if (Script != null)
            {
                // A script reports only the field names it declares as inputs for the context item
                // named current, which is the name ScriptPartialDataObjectContext gives its
                // object. Any other kind of input yields no fields.
                if ((Script.Inputs is ScriptContextItemInputsProperty scriptInputsProperty) && scriptInputsProperty.TryGetIdsForContextItem("current", out var scriptInputIdCollection))
                {
                    return scriptInputIdCollection.GetFieldNamesOnly();
                }
                else
                {
                    return Enumerable.Empty<FieldName>();
                }
            }
            else if (FieldName != null)
            {
                return new [] { FieldName };
            }
            else
            {
                return Enumerable.Empty<FieldName>();
            }
        }
    }

    public interface IObjectTypeSummaryProvider
    {
        SummaryConfiguration Summary { get; }
    }
}
