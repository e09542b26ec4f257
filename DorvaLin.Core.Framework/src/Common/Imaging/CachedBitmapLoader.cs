/*
 * Shares loaded bitmaps among many consumers by reference counting. A BitmapCacheController keeps
 * one entry per image and merges concurrent requests for the same image into one load task. Each
 * loader returned by Attach takes at most one reference per entry it hands out, and disposing the
 * loader releases those references. When an entry's count reaches zero, or Clear disposes it, the
 * entry calls back into the controller, which drops it and disposes the bitmap through the
 * BitmapController. Bitmaps are freed only by a last release or by Clear.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Framework.Common.Imaging.Source;

namespace DorvaLin.Core.Framework.Common.Imaging
{
    public sealed class CachedBitmapLoader<TBitmap> : IDisposable where TBitmap : class
    {
        /// <summary>
        /// Performs the actual loading and disposal; the cache calls DisposeBitmap only from
        /// RemoveInvalid, while holding the entries lock.
        /// </summary>
        public abstract class BitmapController
        {
            public abstract Task<TBitmap> LoadBitmapAsync(ICrossImage image);
            public abstract void DisposeBitmap(TBitmap bitmap);
        }

        public sealed class BitmapCacheController
        {
            private readonly BitmapController _bitmapController;
            private readonly Dictionary<ICrossImage, BitmapCacheEntry> _entries = new Dictionary<ICrossImage, BitmapCacheEntry>();
            /// <summary>
            /// Loads in flight, keyed by image, so concurrent callers await one task; guarded by
            /// its own lock, apart from _entries.
            /// </summary>
            private readonly Dictionary<ICrossImage, Task<BitmapCacheEntry>> _loadingTasks = new Dictionary<ICrossImage, Task<BitmapCacheEntry>>();
            private readonly object _entriesLock = new object();
            private readonly object _loadingTasksLock = new object();

            public BitmapCacheController(BitmapController bitmapController)
            {
                _bitmapController = bitmapController;
            }

            public CachedBitmapLoader<TBitmap> Attach()
            {
                return new CachedBitmapLoader<TBitmap>(this);
            }

            /// <summary>
            /// A valid cached entry returns at once, so the task completes synchronously; otherwise
            /// the caller joins an in-flight load or starts one. A null image gives null, and an
            /// entry whose bitmap is null or disposed counts as missing and triggers a new load.
            /// </summary>
            public async Task<BitmapCacheEntry> GetAsync(ICrossImage image)
            {
                if (image == null)
                {
                    return null;
                }

                if (TryGet(image, out var cacheEntry))
                {
                    return cacheEntry;
                }

                var removeLoadingTask = false;
                Task<BitmapCacheEntry> loadingTask;
                lock (_loadingTasksLock)
                {
                    if (!_loadingTasks.TryGetValue(image, out loadingTask))
                    {
                        removeLoadingTask = true;
                        loadingTask = CreateAsync(image);
                        _loadingTasks[image] = loadingTask;
                    }
                }

                // The starting caller removes the task even if the load throws, so a later
                // call starts a new load.
                try
                {
                    var newCacheEntry = await loadingTask;
                    return newCacheEntry;
                }
                finally
                {
                    if (removeLoadingTask)
                    {
                        lock (_loadingTasksLock)
                        {
                            _loadingTasks.Remove(image);
                        }
                    }
                }
            }

            private async Task<BitmapCacheEntry> CreateAsync(ICrossImage image)
            {
                var bitmap = await _bitmapController.LoadBitmapAsync(image);
                // RemoveInvalid is handed to the entry so it can evict itself when its last
                // reference goes; Set then overwrites any stale entry for the image.
                var entry = new BitmapCacheEntry(image, bitmap, RemoveInvalid);
                Set(image, entry);
                return entry;
            }

            private bool TryGet(ICrossImage image, out BitmapCacheEntry cacheEntry)
            {
                lock (_entriesLock)
                {
                    return _entries.TryGetValue(image, out cacheEntry) && cacheEntry.Valid;
                }
            }

            private void Set(ICrossImage image, BitmapCacheEntry cacheEntry)
            {
                lock (_entriesLock)
                {
                    _entries[image] = cacheEntry;
                }
            }

            private void RemoveInvalid(ICrossImage image, TBitmap bitmap)
            {
                lock (_entriesLock)
                {
                    // Matching the bitmap stops an old entry from evicting a newer entry that
                    // replaced it for the same image.
                    if (_entries.TryGetValue(image, out var cacheEntry) && cacheEntry.Bitmap == bitmap)
                    {
                        _entries.Remove(image);
                        _bitmapController.DisposeBitmap(bitmap);
                    }
                }
            }

            public void Clear()
            {
                lock (_entriesLock)
                {
                    // Iterates a copy because each Dispose calls RemoveInvalid, which removes from
                    // _entries; that nested lock succeeds because Monitor locks are reentrant on
                    // one thread.
                    foreach (var entry in new List<BitmapCacheEntry>(_entries.Values))
                    {
                        entry.Dispose();
                    }
                    _entries.Clear();
                }
            }
        }

        public sealed class BitmapCacheEntry
        {
            private readonly ICrossImage _image;
            private Action<ICrossImage, TBitmap> _removeAction;
            private int _refCount;
            private readonly object _referenceLock = new object();
            private volatile bool _disposed;

            public TBitmap Bitmap { get; private set; }
            public bool Valid => Bitmap != null && !_disposed;

            public BitmapCacheEntry(ICrossImage image, TBitmap bitmap, Action<ICrossImage, TBitmap> removeAction)
            {
                _image = image;
                _removeAction = removeAction;
                Bitmap = bitmap;
            }

            public void AddReference()
            {
                lock (_referenceLock)
                {
                    if (_disposed || Bitmap == null)
                        return;

                    _refCount++;
                }
            }

            /// <summary>
            /// Example: two loaders add references, giving a count of 2; the first release leaves 1
            /// and returns, and the second reaches 0, marks the entry disposed and removes the
            /// bitmap.
            /// </summary>
            public void ReleaseReference()
            {
                lock (_referenceLock)
                {
                    if (_disposed || Bitmap == null)
                        return;

                    if (--_refCount > 0)
                        return;

                    _disposed = true;
                }

                // Runs outside the lock; _disposed flips only once under the lock, so only one
                // caller gets here.
                RemoveBitmap();
            }

            /// <summary>
            /// Removes the bitmap whatever the count; afterwards AddReference and ReleaseReference
            /// do nothing.
            /// </summary>
            public void Dispose()
            {
                lock (_referenceLock)
                {
                    if (_disposed || Bitmap == null)
                        return;

                    _disposed = true;
                }

                RemoveBitmap();
            }

            private void RemoveBitmap()
            {
                _refCount = 0;
                _removeAction?.Invoke(_image, Bitmap);
                _removeAction = null;
                Bitmap = null;
            }
        }

        private CachedBitmapLoader<TBitmap>.BitmapCacheController _cacheController;
        /// <summary>
        /// Entries this loader has referenced, created lazily; the set keeps each entry to one
        /// reference per loader.
        /// </summary>
        private HashSet<CachedBitmapLoader<TBitmap>.BitmapCacheEntry> _referencedEntries;
        private readonly object _referencedEntriesLock = new object();

        public CachedBitmapLoader(CachedBitmapLoader<TBitmap>.BitmapCacheController cacheController)
        {
            _cacheController = cacheController;
        }

        /// <summary>
        /// Returns true when the answer is ready now: a null image (bitmap stays null) or a load
        /// already finished, such as a cache hit. Returns false when the loader is disposed, or
        /// while loading continues; asyncLoadedCallback later gets the bitmap unless the loader was
        /// disposed meanwhile.
        /// </summary>
        public bool TryGetBitmap(ICrossImage image, out TBitmap bitmap, Action<TBitmap> asyncLoadedCallback = null)
        {
            bitmap = null;

            // A local copy, so a concurrent Dispose cannot null the field between the check and
            // the call.
            var cacheController = _cacheController;
            if (cacheController == null)
                return false;

            if (image == null)
                return true;

            var bitmapTask = cacheController.GetAsync(image);
            if (bitmapTask.Status == TaskStatus.RanToCompletion)
            {
                var bitmapEntry = bitmapTask.Result;
                bitmap = ProcessBitmapEntry(bitmapEntry);
                return true;
            }

            bitmapTask.ContinueWith(task =>
            {
                // Reading Exception marks a fault as observed.
                _ = task.Exception;

                var bitmapEntry = bitmapTask.Result;
                var newBitmap = ProcessBitmapEntry(bitmapEntry);
                if (_cacheController != null)
                    asyncLoadedCallback?.Invoke(newBitmap);
            });

            return false;
        }

        /// <summary>
        /// Returns null for an invalid entry or after Dispose, so no reference is taken that
        /// Dispose would never release. The last Valid check covers an entry disposed between the
        /// first check and AddReference, which then added nothing.
        /// </summary>
        private TBitmap ProcessBitmapEntry(BitmapCacheEntry bitmapEntry)
        {
            if (!bitmapEntry.Valid)
                return null;

            lock (_referencedEntriesLock)
            {
                if (_cacheController == null)
                    return null;

                if (_referencedEntries == null)
                {
                    _referencedEntries = new HashSet<BitmapCacheEntry>();
                }

                if (!_referencedEntries.Contains(bitmapEntry))
                {
                    bitmapEntry.AddReference();
                    _referencedEntries.Add(bitmapEntry);
                }

                return bitmapEntry.Valid ? bitmapEntry.Bitmap : null;
            }
        }

        /// <summary>
        /// Nulls the controller under the lock ProcessBitmapEntry uses, so no reference arrives
        /// during the releases; the finally clears it even if a release throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                lock (_referencedEntriesLock)
                {
                    _cacheController = null;
                    if (_referencedEntries != null)
                    {
                        foreach (var referencedEntry in _referencedEntries)
                        {
                            referencedEntry.ReleaseReference();
                        }

                        _referencedEntries.Clear();
                    }
                }
            }
            finally
            {
                _cacheController = null;
            }
        }
    }
}
