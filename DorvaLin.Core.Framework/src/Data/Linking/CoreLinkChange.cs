/*
 * Names the two kinds of change a link can undergo: added or removed.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking
{
    public enum CoreLinkChange
    {
        Added,
        Removed
    }
}
