/*
 * A tag that can be turned into a backend SmartTag, only inside this assembly.
 */
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Framework.Data.Tagging
{
    public interface ICoreSmartTag : ICoreTag
    {
        internal SmartTag AsBackendTag();
    }
}
