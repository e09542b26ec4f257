/*
 * A fixed catch-all link definition identified only by an attribute string. It allows many
 * targets, has both cardinalities unbounded and runs in both directions. It has no object types,
 * roles or field definitions, so the field dependency flags are false. Its display name is a
 * shared localized string and does not come from a description.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Linking
{
    internal class CoreGeneralLinkDefinition : ICoreInternalAttributedLinkDefinition
    {
        public string DisplayName => Strings.LinkTypeGeneral;
        public string Attribute { get; }
        public bool MultipleTargetsAllowed => true;
        public bool HasFieldDependencies => false;
        public bool HasTargetReferenceAsFieldDependency => false;
        public ObjectType SourceObjectType => null;
        public ObjectType TargetObjectType => null;
        public CoreLinkDefinitionDirection Direction => CoreLinkDefinitionDirection.Bidirectional;
        public string SourceRole => null;
        public string TargetRole => null;
        public bool SourceUnbounded => true;
        public bool TargetUnbounded => true;
        /// <summary>
        /// Each read returns an empty array, so callers get an empty collection and never null.
        /// </summary>
        public IReadOnlyCollection<IFieldDefinition> FieldDefinitions => Array.Empty<IFieldDefinition>();

        public CoreGeneralLinkDefinition(string generalLinkAttribute)
        {
            Attribute = generalLinkAttribute;
        }
    }
}
