/*
 * Declares how time-frame sync learns which object types are active or inactive, and how it
 * fetches the data object tags of one type within a date interval from a given backend.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.LegacySync.Synchronizers;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.LegacySync
{
    public interface ITimeFrameSyncInfoProvider
    {
        IEnumerable<ObjectTypeName> GetActiveObjectTypes();

        IEnumerable<ObjectTypeName> GetInactiveObjectTypes();

        Task<IEnumerable<DataObjectTag>> GetTimeFrameDataObjects(ObjectTypeName objectTypeName, DateTime intervalStart, DateTime intervalEnd, IBackend backend);
    }
}
