/*
 * A plain description model with no logic of its own; DataObjectDescriptionConverter fills and
 * writes it. LinkDescriptions and the two parent type lists start out empty, while the other lists
 * stay null until something assigns them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity.Description
{
    /// <summary>
    /// The server's description of an object type: names, permission, links, hierarchies and
    /// default view columns. Serialised through DataObjectDescriptionConverter.
    /// </summary>
    [JsonConverter(typeof(DataObjectDescriptionConverter))]
    public class DataObjectDescription : IETagObject
    {
        public string ETag { get; set; }

        public ObjectTypeName ObjectTypeName { get; set; }

        public string DisplayNamePlural { get; set; }

        public string DisplayNameSingular { get; set; }

        public DataObjectTypePermission DataObjectTypePermission { get; set; }

        public bool IsUserSensitive { get; set; }

        public bool IsTaggable { get; set; }

        public bool IsLinkable { get; set; }

        /// <summary>
        /// It starts out empty, so callers can look up a target type without a null check and get
        /// an empty sequence back.
        /// </summary>
        public LinkDescriptions LinkDescriptions { get; set; } = new LinkDescriptions();

        public bool IsAutoNumberEnabled { get; set; }

        public FieldName AutoNumberField { get; set; }

        public string TableSign { get; set; }

        public IReadOnlyList<ObjectTypeName> HiddenTargetLinks { get; set; }

        public IReadOnlyList<FieldName> SearchColumnNames { get; set; }

        /// <summary>
        /// It defaults to an empty list, so a type with no primary link parents reads as empty
        /// rather than null.
        /// </summary>
        public IReadOnlyList<ObjectTypeName> PrimaryLinkParenTypeNames { get; set; } = new List<ObjectTypeName>();

        public IReadOnlyList<ObjectTypeName> MandatoryPrimaryLinkParenTypeNames { get; set; } = new List<ObjectTypeName>();

        /// <summary>
        /// It has no default, so readers must allow for null here and in the lists below.
        /// </summary>
        public IReadOnlyList<LinkHierarchyDescription> LinkHierarchyDescriptions { get; set; }

        public IReadOnlyList<DisplayColumn> DefaultViewDisplayColumns { get; set; }

        public IReadOnlyList<SortOrderColumn> DefaultViewOrderColumns { get; set; }

        public IReadOnlyList<ReadonlyColumnRule> ReadonlyColumnRules { get; set; }
    }
}
