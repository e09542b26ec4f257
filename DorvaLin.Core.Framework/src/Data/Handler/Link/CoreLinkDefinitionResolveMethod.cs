/*
 * Modes for TryResolveAttributedLinkDefinition; Default, value zero, applies when none is given.
 */
namespace DorvaLin.Core.Framework.Data.Handler.Link {
    public enum CoreLinkDefinitionResolveMethod {
        Default,
        SameObjectTypeAutomaticRightTarget,
        SameObjectTypeAutomaticLeftTarget,
        SameObjectTypeAutomaticSingleTarget
    }
}
