/*
 * Reports the links added and the links removed, with Any as a quick check for whether there is a
 * change at all.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking
{
    internal interface ICoreLinkChanges
    {
        bool Any { get; }

        IReadOnlyCollection<ICoreLink> Added { get; }
        IReadOnlyCollection<ICoreLink> Removed { get; }
    }
}
