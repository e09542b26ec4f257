/*
 * Declares which object types take part in time-frame synchronization, as active and inactive
 * lists. It also declares an asynchronous fetch, through a given backend, of the tags of one
 * type's data objects between two DateTimes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Database.Sync
{
	public interface ITimeFrameSyncInfoProvider
	{
		IEnumerable<ObjectTypeName> GetActiveObjectTypes();
		IEnumerable<ObjectTypeName> GetInactiveObjectTypes();
		Task<IEnumerable<DataObjectTag>> GetTimeFrameDataObjects(ObjectTypeName objectTypeName, DateTime intervalStart, DateTime intervalEnd, IBackend backend);
	}
}
