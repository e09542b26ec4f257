/*
 * Lets an observer ask whether a tracked version has grown since it last looked. The base class
 * keeps the last seen number and compares it with the current one from a subclass. That current
 * number comes from a whole VersionTracker or from one object's version in a VersionTracker<T>.
 */
namespace VelreRa.Util
{
    public abstract class VersionTrackerTokenBase : IVersionTrackerToken
    {
        private int _lastKnownVersion;

        protected VersionTrackerTokenBase(int lastKnownVersion)
        {
            _lastKnownVersion = lastKnownVersion;
        }

        public bool HasChanges(bool updateVersionAutomatically = true)
        {
            var currentVersion = GetCurrentVersion();
            // Only an increase counts. A token created at 3 sees true once the tracker reaches 5,
            // and by default the next call sees false until another increment.
            var hasChange = currentVersion > _lastKnownVersion;
            if (updateVersionAutomatically)
            {
                _lastKnownVersion = currentVersion;
            }

            return hasChange;
        }

        /// <summary>
        /// Catches up without reporting a change, for use after HasChanges(false).
        /// </summary>
        public void Update()
        {
            _lastKnownVersion = GetCurrentVersion();
        }

        protected abstract int GetCurrentVersion();
    }

    public class VersionTrackerToken : VersionTrackerTokenBase
    {
        private readonly VersionTracker _tracker;

        public VersionTrackerToken(VersionTracker tracker)
            : base(tracker.GetCurrentVersion())
        {
            _tracker = tracker;
        }

        protected override int GetCurrentVersion()
        {
            return _tracker.GetCurrentVersion();
        }
    }

    public class VersionTrackerToken<T> : VersionTrackerTokenBase
    {
        private readonly T _trackedObject;
        private readonly VersionTracker<T> _tracker;

        public VersionTrackerToken(VersionTracker<T> tracker, T trackedObject)
            : base(tracker.GetCurrentVersion(trackedObject))
        {
            _tracker = tracker;
            _trackedObject = trackedObject;
        }

        protected override int GetCurrentVersion()
        {
            return _tracker.GetCurrentVersion(_trackedObject);
        }
    }
}
