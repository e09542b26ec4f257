/*
 * Pairs a linked target object with the link that leads to it.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking.LinkedData
{
    public interface ILinkedCoreDataObject
    {
        ICoreDataObject Target { get; }
        ICoreLink Link { get; }
    }
}
