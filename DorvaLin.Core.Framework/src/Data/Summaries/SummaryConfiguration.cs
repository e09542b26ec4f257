using System.Collections.Generic;
using VelreRa.Extensions;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;
using System.Linq;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Scripting.Data;

namespace DorvaLin.Core.Framework.Data.Summaries
{
    /// <summary>
    /// Configuration that states field names or scripts to be used as content for a caption/description or an icon.
    /// </summary>
    /// <example>
    /// This is the configuration for an address:
    /// <code>
    /// SummaryConfiguration
    /// {
    ///     Caption = new SummaryItemConfiguration { FieldName = "keyword" },
    ///     Description = new SummaryItemConfiguration { Script = ... },
    ///     Icon = new SummaryItemConfiguration { FieldName = "defaultIcon" },
    ///     Deactivated = null
    /// }
    /// </code>
    /// </example>
    public class SummaryConfiguration
    {
        /// <summary>
        /// Creates a summary configuration for the provided <see cref="objectTypeDefinition"/>.
        /// </summary>
        /// <param name="objectTypeDefinition">The object type definition to use.</param>
        /// <returns>Configuration with <see cref="IObjectTypeDefinition.Summary"/> if provided, falling back to <see cref="Fallback"/>.</returns>
        public static SummaryConfiguration Create(IObjectTypeDefinition objectTypeDefinition) 
            => new SummaryConfiguration(objectTypeDefinition?.ObjectType, objectTypeDefinition?.Summary, FallbackDefinition);

        /// <summary>
        /// Creates a summary configuration for the provided <see cref="objectTypeDefinition"/> overriding its definitions with the provided one.
        /// </summary>
        /// <param name="objectTypeDefinition">The object type definition to use.</param>
        /// <param name="overrideSummaryDefinition">The definition to use with priority.</param>
        /// <returns>Configuration with <see cref="IObjectTypeDefinition.Summary"/> if provided, falling back to <see cref="Fallback"/>.</returns>
        public static SummaryConfiguration CreateWithOverride(IObjectTypeDefinition objectTypeDefinition, SummaryDefinition overrideSummaryDefinition)
            => new SummaryConfiguration(objectTypeDefinition?.ObjectType,
                overrideSummaryDefinition, objectTypeDefinition?.Summary, FallbackDefinition);

        /// <summary>
        /// Creates a summary configuration from a <see cref="SummaryDefinition"/>.
        /// </summary>
        /// <param name="summaryDefinition">The definition to use.</param>
        /// <returns>Configuration created from the provided definition.</returns>
        public static SummaryConfiguration CreateHardcoded(SummaryDefinition summaryDefinition)
            => new SummaryConfiguration(null, summaryDefinition);

        /// <summary>
        /// Creates a summary configuration from a <see cref="SummaryDefinition"/>.
        /// </summary>
        /// <param name="caption">The <see cref="SummaryDefinition.Caption"/> to use.</param>
        /// <param name="description">The <see cref="SummaryDefinition.Description"/> to use.</param>
        /// <param name="icon">The <see cref="SummaryDefinition.Icon"/> to use.</param>
        /// <returns>Configuration created from the provided definition.</returns>
        public static SummaryConfiguration CreateHardcoded(FieldName caption, FieldName description, FieldName icon)
            => new SummaryConfiguration(null, new SummaryDefinition(caption, description, icon, false));

        /// <summary>
        /// The fallback is not strict, so it only fills parts that earlier definitions left empty.
        /// </summary>
        private static readonly SummaryDefinition FallbackDefinition = new SummaryDefinition(FieldNames.Keyword, null, FieldNames.DefaultIcon, false);
        /// <summary>
        /// Fallback configuration used for <see cref="ObjectTypeName"/> that either don't declare a summary configuration in the DSL, or don't declare an object type definition at all.
        /// The configuration used will result in a caption with the contents of <see cref="FieldNames.Keyword"/>, no description, the default icon.
        /// </summary>
        public static SummaryConfiguration Fallback { get; } = CreateHardcoded(FallbackDefinition);


        /// <summary>
        /// Configuration for the object's caption, see <see cref="InfoItemFieldConstants.CAPTION"/>.
        /// </summary>
        public SummaryItemConfiguration Caption { get; }
        /// <summary>
        /// Configuration for the object's description, see <see cref="InfoItemFieldConstants.DESCRIPTION"/>.
        /// </summary>
        public SummaryItemConfiguration Description { get; }
        /// <summary>
        /// Configuration for the object's icon URL, see <see cref="InfoItemFieldConstants.IMAGE_URL"/>.
        /// </summary>
        public SummaryItemConfiguration Icon { get; }
        /// <summary>
        /// The name of the field containing the activity state, see <see cref="FieldNames.Address.Deactivated"/>.
        /// Only set for address.
        /// </summary>
        public FieldName Deactivated { get; }


        /// <summary>
        /// Definitions are taken in priority order, and each part keeps the first non-null value
        /// found. For example, with an override that sets only Caption, then a type summary that
        /// sets Description, then the fallback, the result is the override's caption, the type's
        /// description and the fallback's icon.
        /// </summary>
        internal SummaryConfiguration(ObjectType objectType, params SummaryDefinition[] summaryDefinitions)
        {
            // Parts start out empty so that the IsEmpty checks below can tell which ones are still
            // unset.
            Caption = SummaryItemConfiguration.Empty;
            Description = SummaryItemConfiguration.Empty;
            Icon = SummaryItemConfiguration.Empty;
            // Only the address type tracks a deactivation field; for every other type it stays
            // null and is left out of ReferencedFields.
            Deactivated = objectType?.Name == ObjectTypeNames.Address ? FieldNames.Address.Deactivated : null;

            foreach (var definition in summaryDefinitions)
            {
                // Null entries come from Create with a missing type definition or summary, and
                // they are skipped.
                if (definition == null)
                {
                    continue;
                }

                if (definition.Caption != null && Caption.IsEmpty)
                {
                    Caption = new SummaryItemConfiguration(definition.Caption);
                }
                if (definition.Description != null && Description.IsEmpty)
                {
                    Description = new SummaryItemConfiguration(definition.Description);
                }
                if (definition.Icon != null && Icon.IsEmpty)
                {
                    Icon = new SummaryItemConfiguration(definition.Icon);
                }

                // A strict definition stops the search, so parts it leaves unset stay empty
                // instead of falling back to later definitions.
                if (definition.Strict)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// A list of all <see cref="FieldName"/>s being accessed specified in this configuration.
        /// </summary>
        public IEnumerable<FieldName> ReferencedFields => GetReferencedFields();
        /// <summary>
        /// Union removes duplicates, so a field used by several parts is listed once.
        /// </summary>
        private IEnumerable<FieldName> GetReferencedFields()
        {
            var referenceFields = Caption.ReferencedFieldNames
                .Union(Description.ReferencedFieldNames)
                .Union(Icon.ReferencedFieldNames);

            if (Deactivated != null)
            {
                // Only added when set, because Union would otherwise add a null field name.
                referenceFields = referenceFields.Union(Deactivated.Yield());
            }

            return referenceFields;
        }
    }


    /// <summary>
    /// Configuration that states which field name or script is to be used as content for a caption/description or an icon.
    /// </summary>
    public class SummaryItemConfiguration
    {
        /// <summary>
        /// Built with a null field name, so IsEmpty is true and it references no fields.
        /// </summary>
        internal static SummaryItemConfiguration Empty { get; } = new SummaryItemConfiguration((FieldName) null);


        /// <summary>
        /// Whether this summary item is scripted or not.
        /// </summary>
        public bool Scripted => Script != null;
        /// <summary>
        /// The script to determine the value of this summary item.
        /// <see cref="FieldName"/> and <see cref="Scripted"/> are mutually exclusive.
        /// </summary>
        public ScriptProperty Script { get; }
        /// <summary>
        /// The name of the field that determines the value of this summary item.
        /// <see cref="Script"/> and <see cref="Scripted"/> are mutually exclusive.
        /// </summary>
        public FieldName FieldName { get; }


        /// <summary>
        /// A null property leaves both Script and FieldName null, which gives an empty item.
        /// </summary>
        internal SummaryItemConfiguration(ScriptableProperty<FieldName> fieldProperty)
        {
            if (fieldProperty == null)
            {
                return;
            }

            // Only one of Script or FieldName is ever set.
            if (fieldProperty.ContainsScript)
            {
                Script = fieldProperty.Script;
            }
            else
            {
                FieldName = fieldProperty.StaticValue;
            }
        }

        internal SummaryItemConfiguration(FieldName fieldName) => FieldName = fieldName;


        /// <summary>
        /// The names of the fields being accessed when determining the contents of this item.
        /// </summary>
        public IEnumerable<FieldName> ReferencedFieldNames => GetReferencedFieldNames();
        /// <summary>
        /// Whether the summary item configuration contains no configuration at all, i.e. neither <see cref="Script"/> nor <see cref="FieldName"/> are hooked.
        /// </summary>
        public bool IsEmpty => Script == null && string.IsNullOrEmpty(FieldName);

        /// <summary>
        /// For scripts, only inputs bound to the "current" context item count as referenced fields;
        /// other inputs add nothing.
        /// </summary>
        private IEnumerable<FieldName> GetReferencedFieldNames()
        {
            if (Script != null)
            {
                if (Script.Inputs is ScriptContextItemInputsProperty contextItemInputsProperty
                    && contextItemInputsProperty.TryGetIdsForContextItem("current",
                        out var inputIds))
                {
                    return inputIds.GetFieldNamesOnly();
                }

                // A script without usable inputs for the current item references no fields.
                return Enumerable.Empty<FieldName>();
            }

            // An empty, non-null field name is still returned here, although IsEmpty treats it as
            // unset.
            return FieldName == null ? Enumerable.Empty<FieldName>() : new[] { FieldName };
        }
    }


    /// <summary>
    /// Internal Cross' representation of the data which can be retrieved from a core object's summary.
    /// Basically this is the data which can be used for UI representation.
    /// </summary>
    public class SummaryValues
    {
        /// <summary>
        /// The result for the summary's caption.
        /// <see cref="InfoItemFieldConstants.CAPTION"/>.
        /// </summary>
        public string Caption { get; }
        /// <summary>
        /// The result for the summary's description.
        /// <see cref="InfoItemFieldConstants.DESCRIPTION"/>.
        /// </summary>
        public string Description { get; }
        /// <summary>
        /// The result for the summary's icon URL.
        /// <see cref="InfoItemFieldConstants.IMAGE_URL"/>.
        /// </summary>
        public Base.Resource.Icons.CrossIcon Icon { get; }
        /// <summary>
        /// The result for the summary's deactivation state.
        /// <see cref="FieldNames.Address.Deactivated"/>.
        /// </summary>
        public bool Deactivated { get; }
        /// <summary>
        /// Whether this summary object is basically empty, i.e. has no caption, no description, and no icon.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(Caption) && string.IsNullOrEmpty(Description) && Icon == null;


        /// <summary>
        /// Used only for Empty; it goes through the main constructor so that texts become empty
        /// strings.
        /// </summary>
        private SummaryValues() : this(null, null, null, false)
        {
        }

        /// <summary>
        /// Null texts become empty strings; the icon may stay null.
        /// </summary>
        internal SummaryValues(string caption, string description = null, Base.Resource.Icons.CrossIcon icon = null,
            bool deactivated = false)
        {
            Caption = caption ?? string.Empty;
            Description = description ?? string.Empty;
            Icon = icon;
            Deactivated = deactivated;
        }


        /// <summary>
        /// Empty summary item collection.
        /// </summary>
        public static SummaryValues Empty { get; } = new SummaryValues();
    }
}
