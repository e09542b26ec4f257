/*
 * Tracks whether work is in progress by combining its own count of Start calls with the
 * HasProgress of registered sub-trackers. Each change funnels through UpdateProgress, which
 * recomputes the combined flag and raises ProgressChanged only when the flag flips. Sub-tracker
 * events feed back into the same path, so changes propagate up a tree of trackers. OnUnload
 * detaches all sub-trackers.
 */
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.Framework.Common.Progress
{
    public class ProgressTracker : IProgressTracker
    {
        private readonly IList<IProgressTracker> _subTrackers = new List<IProgressTracker>();

        private readonly object _lockObject = new object();
        /// <summary>
        /// Number of Start calls not yet matched by Finish.
        /// </summary>
        private int _progressCount;

        public bool HasProgress { get; set; }
        public event ProgressChangedEventHandler ProgressChanged;

        public void RegisterSubTracker(IProgressTracker progressTracker)
        {
            // Subscribing and then recomputing means a sub-tracker that is already busy counts at
            // once.
            progressTracker.ProgressChanged += OnSubProgressChanged;
            _subTrackers.Add(progressTracker);
            UpdateProgress();
        }

        public void UnregisterSubTracker(IProgressTracker progressTracker)
        {
            progressTracker.ProgressChanged -= OnSubProgressChanged;
            _subTrackers.Remove(progressTracker);
            UpdateProgress();
        }

        public void Start()
        {
            lock (_lockObject)
            {
                _progressCount += 1;
            }

            UpdateProgress();
        }
        public void Finish()
        {

            lock (_lockObject)
            {
                // An extra Finish without a matching Start is ignored, so the count stays at zero
                // or above.
                if (_progressCount > 0)
                {
                    _progressCount -= 1;
                }
            }

            UpdateProgress();
        }

        private void UpdateProgress()
        {
            // The state is computed and stored under the lock; the event is raised outside it,
            // so concurrent Start/Finish calls can raise events out of order.
            bool changed;
            lock (_lockObject)
            {
                // Example: with a count of 0 and one busy sub-tracker, hasProgress is true; it
                // turns false only once the count is 0 and every sub-tracker is idle.
                var hasProgress = _progressCount > 0 || _subTrackers.Any(subTracker => subTracker.HasProgress);
                changed = HasProgress != hasProgress;
                if (changed)
                {
                    HasProgress = hasProgress;
                }
            }

            if (changed)
            {
                OnProgressChanged();
            }
        }

        protected virtual void OnProgressChanged()
        {
            // Reports HasProgress as read at invoke time, and subclasses can override this hook to
            // change how the notification is raised.
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(HasProgress));
        }

        private void OnSubProgressChanged(object sender, ProgressChangedEventArgs eventargs)
        {
            UpdateProgress();
        }

        public void OnUnload()
        {
            // Nullify sub track subscription - for clean up
            foreach (var subTracker in _subTrackers)
            {
                subTracker.ProgressChanged -= OnSubProgressChanged;
            }
            _subTrackers.Clear();
            UpdateProgress();
        }
    }
}
