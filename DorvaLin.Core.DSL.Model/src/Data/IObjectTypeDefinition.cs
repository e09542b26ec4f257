/*
 * Read-only metadata for one object type in an app. It covers fields keyed by FieldName, singular
 * and plural display names, read/create/edit/delete flags, and auto-number and currency fields. It
 * also holds the default view columns and ordering, search columns, link descriptions and
 * hierarchies, dependency on a parent type, summary, context menu, icons and read-only column
 * rules. ConfigureMetadata supplies these values from a data object description, schema, sync info
 * and address field relations.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Schema;
namespace DorvaLin.Core.DSL.Model.Data
{
    /// <summary>
    /// Because ConfigureMetadata is an internal interface member, only types inside this assembly
    /// can implement or call it, so implementations outside the assembly cannot satisfy this
    /// interface.
    /// </summary>
    public interface IObjectTypeDefinition
    {
        string AppId { get; }

        ObjectType ObjectType { get; }

        string TableSign { get; }

        IReadOnlyDictionary<FieldName, FieldDefinition> Fields { get; }

        string DisplayNamePlural { get; }

        string DisplayNameSingular { get; }

        bool IsUserSensitive { get; }

        /// <summary>
        /// The four permission flags are separate properties, and ConfigureMetadata takes separate
        /// suppressCreation and suppressEditing arguments, which its documentation ties to mobile.
        /// </summary>
        bool CanRead { get; }

        bool CanCreate { get; }

        bool CanEdit { get; }

        bool CanDelete { get; }

        bool IsTaggable { get; }

        bool IsLinkable { get; }

        bool IsAutoNumberEnabled { get; }

        FieldName AutoNumberField { get; }

        FieldName CurrencyFieldName { get; }

        IReadOnlyList<DisplayColumn> DefaultViewDisplayColumns { get; }

        IReadOnlyList<SortOrderColumn> DefaultViewOrderColumns { get; }

        IReadOnlyList<FieldName> SearchColumnNames { get; }

        SyncInfo SyncInfo { get; }

        ILinkDescriptions LinkDescriptions { get; }

        IReadOnlyList<ObjectTypeName> HiddenTargetLinks { get; }

        IReadOnlyList<ObjectTypeName> PrimaryLinkParenTypeNames { get; }

        IReadOnlyList<ObjectTypeName> MandatoryPrimaryLinkParenTypeNames { get; }

        IReadOnlyList<LinkHierarchyDescription> LinkHierarchyDescriptions { get; }

        bool IsDependent { get; }

        ObjectType DependentParentType { get; }

        SummaryDefinition Summary { get; }

        IReadOnlyCollection<ContextMenuItemDefinition> ContextMenuItems { get; }

        IObjectTypeIconDefinition Icons { get; }

        IReadOnlyList<ReadonlyColumnRule> ReadonlyColumnRules { get; }

        /// <summary>
        /// Configure the metadata known by this instance and validate completeness.
        /// </summary>
        /// <remarks>
        /// Made internal because users of this API should not call this.
        /// </remarks>
        /// <param name="suppressCreation">
        /// Suppress Object Creation in Mobile
        /// </param>
        /// <param name="suppressEditing">
        /// Suppress Object Editing in Mobile
        /// </param>
        internal void ConfigureMetadata(DataObjectDescription dataObjectDescription, Schema schema, SyncInfo syncInfo, AddressFieldRelationList addressFieldRelations, bool suppressCreation, bool suppressEditing);
    }
}
