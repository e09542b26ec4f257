/*
 * Records that data objects of a type were opened or updated, and hands out version tracker tokens
 * for one type, several types or all types; IDataObjectRepository exposes it to callers.
 */
using System.Collections.Generic;
using VelreRa.Util;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
    public interface IObjectTypeTracker
    {
        void DataObjectOpened(ObjectTypeName objectTypeName);

        void DataObjectUpdated(ObjectTypeName objectTypeName);

        IVersionTrackerToken GetOpenTrackerToken(ObjectTypeName objectTypeName);

        IVersionTrackerToken GetUpdateTrackerToken(ObjectTypeName objectTypeName);

        IVersionTrackerToken GetUpdateTrackerToken(IEnumerable<ObjectTypeName> objectTypeNames);

        IVersionTrackerToken GetUpdateTrackerTokenForAllObjectTypes();
    }
}
