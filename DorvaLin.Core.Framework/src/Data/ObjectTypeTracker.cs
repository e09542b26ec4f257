/*
 * Keeps version counters that callers snapshot as tokens and can later compare to notice changes.
 * There is one counter per object type for opens, one per type for updates, and a single counter
 * across all types for updates. An update raises all three, while an open raises only the open
 * counter. A token from GetOpenTrackerToken therefore reacts to both opens and updates of its
 * type.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Util;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
    public class ObjectTypeTracker : IObjectTypeTracker
    {
        private readonly VersionTracker<ObjectTypeName> _openTracker = new VersionTracker<ObjectTypeName>();

        private readonly VersionTracker<ObjectTypeName> _updateTracker = new VersionTracker<ObjectTypeName>();

        private readonly VersionTracker _updateTrackerForAllTypes = new VersionTracker();

        public void DataObjectOpened(ObjectTypeName objectTypeName)
        {
            _openTracker.IncrementVersion(objectTypeName);
        }

        public void DataObjectUpdated(ObjectTypeName objectTypeName)
        {
            // Updating counts as opening too, so open tokens for this type also see the change.
            _openTracker.IncrementVersion(objectTypeName);
            _updateTracker.IncrementVersion(objectTypeName);
            _updateTrackerForAllTypes.IncrementVersion();
        }

        public IVersionTrackerToken GetOpenTrackerToken(ObjectTypeName objectTypeName)
        {
            return _openTracker.CreateToken(objectTypeName);
        }

        public IVersionTrackerToken GetUpdateTrackerToken(ObjectTypeName objectTypeName)
        {
            return _updateTracker.CreateToken(objectTypeName);
        }

        public IVersionTrackerToken GetUpdateTrackerToken(IEnumerable<ObjectTypeName> objectTypeNames)
        {
            // One token is created per requested type, and they are joined into a combined token.
            // An empty sequence yields a combined token over no types.
            return new CombinedVersionTrackerToken(objectTypeNames.Select(_updateTracker.CreateToken));
        }

        public IVersionTrackerToken GetUpdateTrackerTokenForAllObjectTypes()
        {
            return _updateTrackerForAllTypes.CreateToken();
        }
    }
}
