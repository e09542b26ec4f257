/*
 * Internal view of an attributed link definition that adds its direction, its source and target
 * roles, and whether each side is unbounded.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking
{
    internal interface ICoreInternalAttributedLinkDefinition : ICoreAttributedLinkDefinition, ICoreInternalLinkDefinition
    {
        CoreLinkDefinitionDirection Direction { get; }

        string SourceRole { get; }
        string TargetRole { get; }

        bool SourceUnbounded { get; }
        bool TargetUnbounded { get; }
    }
}
