/*
 * A link definition backed by a single field that holds the target's GUID. The target object type
 * and the display name are read from that field definition. The link allows exactly one target and
 * always counts as a field dependency. The constructor wraps the one field definition in a
 * one-element array, so FieldDefinition is that element.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking
{
    internal class CoreGuidFieldLinkDefinition : ICoreInternalLinkDefinition
    {
        public ObjectType SourceObjectType { get; }
        public ObjectType TargetObjectType => FieldDefinition.TargetObjectType;
        /// <summary>
        /// First cannot fail here, because the constructor always stores exactly one element. That
        /// element may itself be null.
        /// </summary>
        public IFieldDefinition FieldDefinition => FieldDefinitions.First();
        public string DisplayName => GetDisplayName();
        public bool MultipleTargetsAllowed => false;
        public bool HasFieldDependencies => true;
        public bool HasTargetReferenceAsFieldDependency => true;
        public IReadOnlyCollection<IFieldDefinition> FieldDefinitions { get; }

        public CoreGuidFieldLinkDefinition(ObjectType sourceObjectType, IFieldDefinition fieldDefinition)
        {
            SourceObjectType = sourceObjectType;
            FieldDefinitions = new IFieldDefinition[] {fieldDefinition};
        }

        /// <summary>
        /// A null field definition gives an empty string. Otherwise the first non-empty value among
        /// Caption and DisplayName is returned, and FieldName is the last resort.
        /// </summary>
        private string GetDisplayName()
        {
            if (FieldDefinition == null)
            {
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(FieldDefinition.Caption))
            {
                return FieldDefinition.Caption;
            }

            if (!string.IsNullOrEmpty(FieldDefinition.DisplayName))
            {
                return FieldDefinition.DisplayName;
            }

            return FieldDefinition.FieldName;
        }
    }
}
