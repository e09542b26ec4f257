/*
 * Builds a sync identifier from an id, a device id and an initial-sync flag.
 */
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.OpenSync
{
    public interface ISyncIdFactory
    {
        ISyncId Create(string id, string deviceId, bool initialSync);
    }
}
