/*
 * A fluent set of options for data loading. Each With method changes this instance and returns it,
 * so calls can be chained on one object. The listener lists are created lazily. Until a listener
 * is added, the public properties return an empty sequence rather than null.
 */
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.Framework.Data.Loader
{
    public class DataLoadingOptions
    {
        public bool CachedLoadingEnabled { get; private set; }
        public bool TagAsRecentlyUsed { get; private set; }
        private List<IDataLoadingStateChangeListener> _stateChangeListeners;
        private List<IDataLoadingRefreshListener> _cachedDataObjectRefreshListeners;
        public IEnumerable<IDataLoadingStateChangeListener> StateChangeListeners => _stateChangeListeners ?? Enumerable.Empty<IDataLoadingStateChangeListener>();
        public IEnumerable<IDataLoadingRefreshListener> RefreshListeners => _cachedDataObjectRefreshListeners ?? Enumerable.Empty<IDataLoadingRefreshListener>();

        public DataLoadingOptions WithTagAsRecentlyUsed(bool tagAsRecentlyUsed)
        {
            TagAsRecentlyUsed = tagAsRecentlyUsed;
            return this;
        }

        public DataLoadingOptions WithCachedLoading(bool cachedLoadingEnabled)
        {
            CachedLoadingEnabled = cachedLoadingEnabled;
            return this;
        }

        public DataLoadingOptions WithStateChangeListener(IDataLoadingStateChangeListener listener)
        {
            if (_stateChangeListeners == null)
            {
                _stateChangeListeners = new List<IDataLoadingStateChangeListener>();
            }
            // A listener already in the list, judged by Contains, is ignored. Insert at index 0
            // puts the newest listener first, so enumeration runs in reverse order of
            // registration. Example: adding A and then B yields B, A.
            if (!_stateChangeListeners.Contains(listener))
            {
                _stateChangeListeners.Insert(0, listener);
            }
            return this;
        }

        public DataLoadingOptions WithRefreshListener(IDataLoadingRefreshListener listener)
        {
            if (_cachedDataObjectRefreshListeners == null)
            {
                _cachedDataObjectRefreshListeners = new List<IDataLoadingRefreshListener>();
            }
            // Uses the same rules as the state change listeners: duplicates are ignored and the
            // newest listener comes first.
            if (!_cachedDataObjectRefreshListeners.Contains(listener))
            {
                _cachedDataObjectRefreshListeners.Insert(0, listener);
            }
            return this;
        }
    }
}
