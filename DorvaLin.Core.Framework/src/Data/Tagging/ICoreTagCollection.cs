/*
 * Holds an ordered, read-only list of tags.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Framework.Data.Tagging
{
    public interface ICoreTagCollection
    {
        IReadOnlyList<ICoreTag> Tags { get; }
    }
}
