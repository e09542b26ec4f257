using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Util;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Storage.Files.Offline;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.Common.Sync
{
    public class SynchronizationManager : ISynchronizationManager
    {
        private static readonly ILogger Logger = LogManager.Get<SynchronizationManager>();
        /// <summary>
        /// Both semaphores allow a single holder, so each one acts as a mutex.
        /// </summary>
        private const int MAX_SYNC_COUNT = 1;
        private readonly SemaphoreSlim _syncLock = new SemaphoreSlim(MAX_SYNC_COUNT);
        private readonly SemaphoreSlim _nextSyncLock = new SemaphoreSlim(MAX_SYNC_COUNT);
        private readonly IDateTimeInfoProvider _dateTimeProvider;
        private readonly IApplicationStates _applicationStates;
        private readonly IOfflineManager _offlineManager;
        private readonly IDataObjectSynchronizationProcess _dataObjectSynchronizationProcess;
        private readonly IPendingFileSynchronizationProcess _pendingFileSynchronizationProcess;
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private SyncConfig _nextSync;
        private TaskCompletionSource<bool> _nextTask;

        public SynchronizationManager(IApplicationStates applicationStates, IOfflineManager offlineManager, IDataObjectSynchronizationProcess dataObjectSynchronizationProcess, IPendingFileSynchronizationProcess pendingFileSynchronizationProcess, IDateTimeInfoProvider dateTimeProvider)
        {
            _offlineManager = offlineManager;
            _dataObjectSynchronizationProcess = dataObjectSynchronizationProcess;
            _pendingFileSynchronizationProcess = pendingFileSynchronizationProcess;
            _dateTimeProvider = dateTimeProvider;
            _applicationStates = applicationStates;
        }

        /// <summary>
        /// Returns true if a sync is currently running
        /// </summary>
        public bool IsRunning => _syncLock.CurrentCount <= 0;

        /// <summary>
        /// Cancels all pending syncs and tries to cancel the running one
        /// </summary>
        public async Task CancelSynchronization()
        {
            // The queue lock is held through the delay, so QueueSync calls wait at least 500 ms
            // before they can queue new work after a cancel.
            await _nextSyncLock.WaitAsync();
            try
            {
                _nextSync = null;
                _nextTask?.TrySetCanceled();
                _nextTask = null;
                // Passing false runs every registered callback even if one of them throws, and the
                // thrown exceptions are gathered into an AggregateException. The pending config is
                // cleared and its completion source is cancelled, so waiting callers are released.
                _cancellationTokenSource.Cancel(false); // try to cancel existing run
                await WaitForMaybeUnfinishedWriteOperations();
            }
            finally
            {
                _nextSyncLock.Release();
            }
        }

        private static async Task WaitForMaybeUnfinishedWriteOperations()
        {
            // between the cancellation and 2 instances of this task it's a bit more likely that we have no interference at the end
            await Task.Delay(TimeSpan.FromMilliseconds(500));  
        }
        
        /// <summary>
        /// Adds a sync configuration to the queue to be executed after the current (if any) has finished.
        /// This will await the execution of the queue since this will take the control / lock of the queue.
        /// If there are other items in the queue they will be merged and all calls to this method will finish once the queue is executed
        /// </summary>
        /// <param name="config">The config used for syncing (can be <code>null</code> to trigger a queue).</param>
        public async Task QueueSync(SyncConfig config)
        {
            if (config != null)
            {
                Logger.Info($"Sync queued with config: {config}");
            }

            TaskCompletionSource<bool> nextTask;
            await _nextSyncLock.WaitAsync();
            try
            {
                // try to merge both sync configs
                try
                {
                    //if new config includes old merge resulting in new config
                    if (_nextSync == null || (config != null && config.Includes(_nextSync)))
                    {
                        // A null config only lands here when nothing is queued. It leaves the
                        // queue empty, so the runner just drains whatever is already pending.
                        _nextSync = config;
                    }
                    //if old doesn't include new merge
                    else if (config != null && !_nextSync.Includes(config))
                    {
                        _nextSync = SyncConfig.Merge(config, _nextSync);
                    }
                    // An existing source is reused so that callers merged into one pending config
                    // all await the same run.
                    if (_nextTask == null)
                    {
                        _nextTask = new TaskCompletionSource<bool>();
                    }
                    nextTask = _nextTask;
                }
                catch (Exception e)
                {
                    Logger.Error("Failed to merge the sync configurations", e);
                    throw;
                }
            }
            finally
            {
                _nextSyncLock.Release();
            }

            // The check runs after the queue lock is released. If a runner already holds the sync
            // lock, its loop picks up the merged config on its next pass. An extra runner started
            // here only waits on the sync lock, and it exits if the queue is empty by the time it
            // gets in.
            if (!IsRunning)
            {
                // this task runs forever (or until the next config is finished)!
                Task.Run(StartSyncQueue).Forget();
            }

            try
            {
                // await the finishing of the newly merged queue, so this method is "awaitable"
                await nextTask.Task;
            }
            catch (Exception e)
            {
                Logger.Error("Sync stop because of", e);
                throw;
            }
        }

        public async Task WhenFinishedAsync()
        {
            try
            {
                // The lock is acquired and then released right away. The method completes once no
                // runner holds the sync lock, meaning the queue has drained.
                await _syncLock.WaitAsync();
            }
            finally
            {
                _syncLock.Release();
            }
        }

        private async Task StartSyncQueue()
        {
            // try to acquire exclusive sync lock, so that only a single QueueSync Task gets through
            // any additional task has to wait
            await _syncLock.WaitAsync();
            try
            {
                while (true)
                {
                    SyncConfig config;
                    TaskCompletionSource<bool> task;
                    await _nextSyncLock.WaitAsync();
                    try
                    {
                        // Taking and clearing the config and its completion source together, under
                        // the queue lock, means any later QueueSync call creates a fresh source
                        // for the following run. It is never attached to the run that is starting
                        // now.
                        config = _nextSync;
                        _nextSync = null;
                        task = _nextTask;
                        _nextTask = null;
                    }
                    finally
                    {
                        _nextSyncLock.Release();
                    }

                    // The loop ends once nothing is queued. The finally block then releases the
                    // sync lock, so IsRunning turns false and the next QueueSync starts a new
                    // runner.
                    if (config == null || task == null)
                    {
                        // there is no config, break out of the loop
                        task?.TrySetResult(true);
                        break;
                    }

                    try
                    {
                        await Sync(config);
                        task.SetResult(true);
                    }
                    catch (Exception e)
                    {
                        // Every caller whose config was merged into this run shares this
                        // completion source. They all get the same success or the same exception.
                        task.SetException(e);
                    }
                }
            }
            finally
            {
                _syncLock.Release();
                if (_nextTask != null)
                {
                    Task.Run(StartSyncQueue).Forget();
                }
            }
        }

        /// <summary>
        /// Sync data with backend.
        /// </summary>
        /// <param name="config">Sync-Config</param>
        private async Task Sync(SyncConfig config)
        {
            // This throws before the Running event is raised, so listeners see no Running or
            // Failed event for this run. The exception still reaches the waiting callers through
            // their completion source.
            CheckOffline();
            SyncStateChanged?.Invoke(this, new SyncExecutionStateChangedEventArgs(config, SyncExecutionState.Running));
            try
            {
                // if a sync is currently running cancel it
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource = new CancellationTokenSource();

                Logger.Info($"Starting synchronization: {config}");
                var syncTasks = new List<Task>();

                // PendingFiles are currently uploaded with the SyncTask of the DataObject
                if (config.IncludesDataObjects)
                {
                    // Pending files are synchronized inside the data object task, so the separate
                    // file branch is only used when data objects are not included.
                    syncTasks.Add(SynchronizeDataObjectsAndPendingFiles(config.Type));
                }
                else if (config.IncludesPendingFiles)
                {
                    syncTasks.Add(SynchronizePendingFiles(config.Type));
                }

                await Task.WhenAll(syncTasks);

                // The timestamp is written only after every task has finished without throwing.
                // Failed or partial syncs leave it unchanged.
                if (config.IsFullSync)
                {
                    UpdateLastSyncTimeStamp();
                }

                SyncStateChanged?.Invoke(this, new SyncExecutionStateChangedEventArgs(config, SyncExecutionState.Succeeded));
                Logger.Info($"Synchronization finished");
            }
            catch
            {
                SyncStateChanged?.Invoke(this, new SyncExecutionStateChangedEventArgs(config, SyncExecutionState.Failed));
                throw;
            }
        }

        public event SyncExecutionStateChangedEventHandler SyncStateChanged;

        private void CheckOffline()
        {
            if (!_offlineManager.Enabled)
            {
                Logger.Warn("Sync started but offline is not active");
                throw new OfflineNotEnabledException();
            }
        }

        /// <summary>
        /// combines the object and file sync
        /// </summary>
        private async Task SynchronizeDataObjectsAndPendingFiles(SyncType configType)
        {
            await _dataObjectSynchronizationProcess.Sync(configType, _cancellationTokenSource.Token);
            await SynchronizePendingFiles(configType);
        }

        private async Task SynchronizePendingFiles(SyncType configType)
        {
            var pendingFilesSynchronized = await _pendingFileSynchronizationProcess.Sync(configType, _cancellationTokenSource.Token);

            //since the deletion requests of the files are deleted after sync, we have to push this changes
            if (pendingFilesSynchronized)
            {
                // Deletion requests are removed after files are synchronized, so the views are
                // synchronized again to push that change. This happens only when the file process
                // reports true.
                await _dataObjectSynchronizationProcess.Sync(SyncType.SynchronizeAllViews, _cancellationTokenSource.Token);
            }
        }
        
        private void UpdateLastSyncTimeStamp()
        {
            // The value is stored as ticks, which are 100 ns units. For example, one second is
            // 10,000,000 ticks.
            _applicationStates.LastSyncedTimestamp.Value = _dateTimeProvider.Now.Ticks;
        }
    }
}
