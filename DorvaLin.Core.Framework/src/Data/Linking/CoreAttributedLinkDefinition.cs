/*
 * Describes one direction of a link declared by a link description and its role description, and
 * can read the same pair from either end. The _inverted flag swaps left and right for roles, role
 * display names and cardinality, so an inverted instance reports the left side as its target.
 * Direction is mapped once in the constructor from the description direction. The display name
 * falls back through several names, and the field dependency flags come from the supplied field
 * definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;
using LinkDescription = LorleRix.DomainEntity.Description.LinkDescription;

namespace DorvaLin.Core.Framework.Data.Linking
{
    internal class CoreAttributedLinkDefinition : ICoreInternalAttributedLinkDefinition
    {
        private readonly LinkDescription _linkDescription;
        private readonly LinkRoleDescription _linkRoleDescription;
        /// <summary>
        /// When true, the right side of the description is read as the source and the left side as
        /// the target. Every role and cardinality property below depends on this flag.
        /// </summary>
        private readonly bool _inverted;

        public string DisplayName => GetDisplayName();
        public string Attribute => _linkDescription.LinkAttribute;
        public bool MultipleTargetsAllowed => TargetUnbounded;
        /// <summary>
        /// True when at least one field definition names a GUID field or a backing field. An empty
        /// collection gives false.
        /// </summary>
        public bool HasFieldDependencies => FieldDefinitions.Any(fieldDefinition => !String.IsNullOrEmpty(fieldDefinition.GuidField) || !String.IsNullOrEmpty(fieldDefinition.BackingField));
        public bool HasTargetReferenceAsFieldDependency => FieldDefinitions.Any(fieldDefinition => !String.IsNullOrEmpty(fieldDefinition.GuidField));
        public ObjectType SourceObjectType { get; }
        public ObjectType TargetObjectType { get; }
        public CoreLinkDefinitionDirection Direction { get; }

        public string SourceRole => _inverted ? _linkRoleDescription.RightRole : _linkRoleDescription.LeftRole;
        public string TargetRole => _inverted ? _linkRoleDescription.LeftRole : _linkRoleDescription.RightRole;
        public string TargetRoleDisplayName => _inverted ? _linkRoleDescription.LeftRoleDisplayName : _linkRoleDescription.RightRoleDisplayName;
        /// <summary>
        /// Example: with _inverted true and CardinalityRightUnbounded true, SourceUnbounded is true
        /// while TargetUnbounded follows CardinalityLeftUnbounded.
        /// </summary>
        public bool SourceUnbounded => _inverted ? _linkDescription.CardinalityRightUnbounded : _linkDescription.CardinalityLeftUnbounded;
        public bool TargetUnbounded => _inverted ? _linkDescription.CardinalityLeftUnbounded : _linkDescription.CardinalityRightUnbounded;
        public IReadOnlyCollection<IFieldDefinition> FieldDefinitions { get; }

        internal CoreAttributedLinkDefinition(
            LinkDescription linkDescription,
            LinkRoleDescription linkRoleDescription,
            LinkDescriptionDirection descriptionDirection,
            IReadOnlyCollection<IFieldDefinition> fieldDefinitions,
            ObjectType sourceObjectType,
            ObjectType targetObjectType,
            bool inverted = false)
        {
            _linkDescription = linkDescription;
            _linkRoleDescription = linkRoleDescription;
            Direction = CalculateDefinitionDirection(descriptionDirection);
            FieldDefinitions = fieldDefinitions;
            SourceObjectType = sourceObjectType;
            TargetObjectType = targetObjectType;
            _inverted = inverted;
        }

        /// <summary>
        /// Only LeftToRight and RightToLeft map to a one-way direction. Every other description
        /// value becomes Bidirectional.
        /// </summary>
        private CoreLinkDefinitionDirection CalculateDefinitionDirection(LinkDescriptionDirection effectiveDirection)
        {
            switch (effectiveDirection)
            {
                case LinkDescriptionDirection.LeftToRight:
                    return CoreLinkDefinitionDirection.LeftToRight;
                case LinkDescriptionDirection.RightToLeft:
                    return CoreLinkDefinitionDirection.RightToLeft;
                default:
                    return CoreLinkDefinitionDirection.Bidirectional;
            }
        }

        /// <summary>
        /// Returns the first non-empty value in this order: target role display name, target role,
        /// link attribute display name, then Attribute. Example: an empty role display name with
        /// target role "Owner" gives "Owner".
        /// </summary>
        private string GetDisplayName()
        {
            if (!String.IsNullOrEmpty(TargetRoleDisplayName))
            {
                return TargetRoleDisplayName;
            }

            if (!String.IsNullOrEmpty(TargetRole))
            {
                return TargetRole;
            }

            if (!String.IsNullOrEmpty(_linkDescription.LinkAttributeDisplayName))
            {
                return _linkDescription.LinkAttributeDisplayName;
            }

            return Attribute;
        }
    }
}
