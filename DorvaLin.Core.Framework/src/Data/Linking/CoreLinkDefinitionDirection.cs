/*
 * Names the three directions a link definition can run: both ways, left to right, or right to
 * left.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking
{
    internal enum CoreLinkDefinitionDirection
    {
        Bidirectional,
        LeftToRight,
        RightToLeft
    }
}
