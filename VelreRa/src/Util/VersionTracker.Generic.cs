/*
 * Keeps a version number for each tracked object in a dictionary, and hands out tokens that are
 * given this tracker and the object.
 */
using System.Collections.Generic;

namespace VelreRa.Util
{
    public partial class VersionTracker<T>
    {
        private readonly IDictionary<T, int> _versions = new Dictionary<T, int>();

        public IVersionTrackerToken CreateToken(T trackedObject)
        {
            return new VersionTrackerToken<T>(this, trackedObject);
        }

        /// <summary>
        /// An object that was never incremented is at version 0, so the first IncrementVersion
        /// makes it 1.
        /// </summary>
        public int GetCurrentVersion(T trackedObject)
        {
            if (!_versions.TryGetValue(trackedObject, out var version))
            {
                return 0;
            }

            return version;
        }

        public void IncrementVersion(T trackedObject)
        {
            _versions[trackedObject] = GetCurrentVersion(trackedObject) + 1;
        }
    }
}
