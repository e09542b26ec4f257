/*
 * Hierarchical parent definition resolved through links, with separate attributed link definitions
 * for direct and transitive parent links.
 */
using DorvaLin.Core.Framework.Data.Linking;

namespace DorvaLin.Core.Framework.Data.Hierarchy.Definition {
    internal interface ICoreHierarchicalLinkBasedParentDefinition : ICoreHierarchicalParentDefinition {
        ICoreAttributedLinkDefinition DirectLinkDefinition { get; }
        ICoreAttributedLinkDefinition TransitiveLinkDefinition { get; }
    }
}
