/*
 * Routes field value-change notifications to event owners. For each field it can suppress them,
 * forward only one per scoped block, or hold them in a batch that is committed when the outermost
 * batch ends. RaiseValueChange checks modes in order: no-value, then single-value, then
 * ScheduleValueChange. ScheduleValueChange either adds to the top batch or raises at once. A
 * separate lock-guarded registry tracks unfinished async deferral tasks keyed by the event args
 * that started them, so callers can await them. Exceptions from handlers and deferrals are logged,
 * not thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Collection;
using VelreRa.Logging;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
    internal class CoreDataChangeCoordinator : ICoreDataChangeCoordinator
    {
        /// <summary>
        /// Field names whose notifications are dropped while a WithNoValueChange block is open;
        /// created on first use, so null means none.
        /// </summary>
        private ISet<FieldName> _fieldNamesWithNoValueChange;
        /// <summary>
        /// Per-field single-value state: the mode chosen on entry and the args kept so far, which
        /// are null until the first change arrives.
        /// </summary>
        private IDictionary<FieldName, (bool CachedMode, ValueChangedEventArgs Cached)> _singleValueStates;
        /// <summary>
        /// Unfinished deferral tasks grouped by the event args they were registered against;
        /// guarded by _deferralsLock.
        /// </summary>
        private KeyedSet<CoreDataChangedEventArgs, Task> _deferrals;

        public void RaiseValueChange(ICoreField coreField, ValueChangedEventArgs eventArgs)
        {
            if (IsInNoValueChangeMode(coreField))
            {
                return;
            }

            if (IsInSingleValueChangeMode(coreField))
            {
                HandleSingleValueChange(coreField, eventArgs);
                return;
            }

            ScheduleValueChange(coreField, eventArgs);
        }

        /// <summary>
        /// Also reached from LeaveSingleValueChange and HandleSingleValueChange, so the no-value
        /// check is repeated here rather than relied on from the caller.
        /// </summary>
        private void ScheduleValueChange(ICoreField coreField, ValueChangedEventArgs eventArgs)
        {
            if (IsInNoValueChangeMode(coreField))
            {
                return;
            }

            if (BatchInProgress)
            {
                HandleBatchedValueChange(coreField, eventArgs);
                return;
            }

            InvokeValueChange(coreField, eventArgs, false);
        }

        private void InvokeValueChange(ICoreField coreField, ValueChangedEventArgs eventArgs, bool invokingFromBatch)
        {
            if (IsInNoValueChangeMode(coreField))
            {
                return;
            }

            // Inside a batch commit the data object's event has already been raised once for the
            // whole batch, so only the field's own owner is notified.
            if (!invokingFromBatch)
            {
                RaiseChangeEvent(coreField.CoreDataObject.FieldValueChangeEventOwner, eventArgs);
            }
            RaiseChangeEvent(coreField.ValueChangeEventOwner, eventArgs);
        }

        /// <summary>
        /// The returned block must be disposed to lift suppression. Field names are kept in a set,
        /// so two nested blocks for the same field share one entry, and disposing either one ends
        /// suppression.
        /// </summary>
        public IDisposable WithNoValueChange(ICoreField coreField)
        {
            EnterNoValueChange(coreField);

            return new CoordinatedCoreDataChangeBlock<ICoreField>(coreField, LeaveNoValueChange);
        }

        private void EnterNoValueChange(ICoreField coreField)
        {
            if (_fieldNamesWithNoValueChange == null)
            {
                _fieldNamesWithNoValueChange = new HashSet<FieldName>();
            }

            _fieldNamesWithNoValueChange.Add(coreField.FieldName);
        }

        private void LeaveNoValueChange(ICoreField coreField)
        {
            _fieldNamesWithNoValueChange?.Remove(coreField.FieldName);
        }

        private bool IsInNoValueChangeMode(ICoreField coreField)
        {
            return _fieldNamesWithNoValueChange != null && _fieldNamesWithNoValueChange.Contains(coreField.FieldName);
        }

        public IDisposable WithSingleValueChange(ICoreField coreField, bool cachedMode)
        {
            EnterSingleValueChange(coreField, cachedMode);

            return new CoordinatedCoreDataChangeBlock<ICoreField>(coreField, LeaveSingleValueChange);
        }

        private void EnterSingleValueChange(ICoreField coreField, bool cachedMode)
        {
            if (_singleValueStates == null)
            {
                _singleValueStates = new Dictionary<FieldName, (bool CachedMode, ValueChangedEventArgs Cached)>();
            }

            // Entering again overwrites any earlier state for the field, including a value it had
            // kept.
            _singleValueStates[coreField.FieldName] = (cachedMode, null);
        }

        private void LeaveSingleValueChange(ICoreField coreField)
        {
            if (_singleValueStates != null && _singleValueStates.TryGetValue(coreField.FieldName, out var state))
            {
                _singleValueStates.Remove(coreField.FieldName);

                // Only cached mode re-raises on exit. In forward-first mode the first change was
                // already scheduled when it arrived.
                if (state.CachedMode && state.Cached != null)
                {
                    ScheduleValueChange(coreField, state.Cached);
                }
            }
        }

        private bool IsInSingleValueChangeMode(ICoreField coreField)
        {
            return _singleValueStates != null && _singleValueStates.ContainsKey(coreField.FieldName);
        }

        private void HandleSingleValueChange(ICoreField coreField, ValueChangedEventArgs eventArgs)
        {
            if (_singleValueStates != null && _singleValueStates.TryGetValue(coreField.FieldName, out var state))
            {
                // Cached mode keeps only the latest args. Three changes A, B, C inside the block
                // leave C stored, and C alone is scheduled on dispose.
                if (state.CachedMode)
                {
                    _singleValueStates[coreField.FieldName] = (true, eventArgs);
                }
                else if (state.Cached == null)
                {
                    _singleValueStates[coreField.FieldName] = (false, eventArgs);
                    ScheduleValueChange(coreField, eventArgs);
                }
            }
        }

        /// <summary>
        /// Batches nest as a stack; only the top batch collects changes, and changes reach
        /// listeners only when the bottom batch ends.
        /// </summary>
        private readonly Stack<ValueChangeBatch> _batches = new Stack<ValueChangeBatch>();
        /// <summary>
        /// Guards _deferrals, because deferral continuations can remove entries from other threads.
        /// </summary>
        private readonly object _deferralsLock = new object();

        public bool BatchInProgress => _batches.Count > 0;

        public void StartBatch()
        {
            _batches.Push(new ValueChangeBatch());
        }

        private void HandleBatchedValueChange(ICoreField coreField, ValueChangedEventArgs eventArgs)
        {
            // Only called when BatchInProgress is true, so Peek has a batch to return.
            _batches.Peek().AddValueChange(coreField.FieldName, eventArgs);
        }

        public void EndBatch(ICoreDataObject coreDataObject)
        {
            // EndBatch without a matching StartBatch is ignored.
            if (_batches.Count == 0)
            {
                return;
            }

            var batch = _batches.Pop();

            if (!batch.Changes.Any())
            {
                // If the batch didn't register any changes, just quit.
                return;
            }

            // An inner batch passes its changes to its parent rather than raising them. For
            // example, inner {B, C} merged into outer {A, B} gives {A, B, C}, and B keeps the
            // outer args.
            if (_batches.Count == 0)
            {
                CommitBatch(coreDataObject, batch);
            }
            else
            {
                _batches.Peek().MergeBatch(batch);
            }
        }

        private void CommitBatch(ICoreDataObject coreDataObject, ValueChangeBatch batch)
        {
            // Every batched args carries the full list of changed field names, so each listener
            // sees the whole batch.
            var changedFields = batch.Changes.Select(change => change.Key).ToArray();

            var fieldValuesChangedFired = false;

            foreach (var batchedChange in batch.Changes)
            {
                // For changes recorded in order A, B, A, Changes holds [A (first args), B]. The
                // object event fires once with A's batched args, then A's owner and B's owner are
                // raised.
                var batchedEventArgs = ValueChangedEventArgs.CreateBatched(coreDataObject, batchedChange.Value, changedFields);

                // Fire the CoreDataObject's FieldValuesChanged event once before the batch. Fire it once and only once.
                if (!fieldValuesChangedFired)
                {
                    RaiseChangeEvent(coreDataObject.FieldValueChangeEventOwner, batchedEventArgs);
                    fieldValuesChangedFired = true;
                }

                // A field that is in no-value mode at commit time is skipped here, even though the
                // object-level event has already fired.
                InvokeValueChange(coreDataObject[batchedChange.Key], batchedEventArgs, true);
            }
        }

        public void ExecuteDeferral(CoreDataChangedEventArgs eventArgs, Func<Task> deferral)
        {
            // The deferral delegate runs while the lock is held, so its synchronous part is
            // serialized with other registrations and removals.
            lock (_deferralsLock)
            {
                if (_deferrals == null)
                {
                    _deferrals = new KeyedSet<CoreDataChangedEventArgs, Task>(null);
                }

                try
                {
                    var deferralTask = deferral();

                    // Only tasks that are still running are tracked. A task that has already
                    // faulted is just logged, and one that has already succeeded needs nothing
                    // more.
                    if (deferralTask.IsFaulted)
                    {
                        Logger.Error("Failed executing deferral.", deferralTask.Exception);
                    }
                    else if (!deferralTask.IsCompleted) // Check if the task is already completed in case it executed quickly.
                    {
                        _deferrals.Add(eventArgs, deferralTask);
                        // The continuation removes its own entry under the lock whether the task
                        // succeeded or failed, and logs any fault.
                        deferralTask.ContinueWith(_ =>
                        {
                            if (deferralTask.IsFaulted)
                            {
                                Logger.Error("Failed executing deferral.", deferralTask.Exception);
                            }

                            lock (_deferralsLock)
                            {
                                _deferrals.Remove(eventArgs, deferralTask);
                            }
                        });
                    }
                }
                catch (Exception ex)
                {
                    // A deferral that throws before returning a task is logged and not tracked.
                    Logger.Error("Failed executing deferral.", ex);
                }
            }
        }

        public async Task FinalizeAllDeferralsAsync()
        {
            // Loops because deferrals awaited in one pass may register new ones; it ends when a
            // pass finds nothing left or the wait fails.
            while (await ProcessDeferralsForAllEventsAsync())
            {
            }
        }

        private async Task FinalizeDeferralsForEventAsync(CoreDataChangedEventArgs eventArgs)
        {
            while (await ProcessDeferralsForEventAsync(eventArgs))
            {
            }
        }

        private async Task<bool> ProcessDeferralsForAllEventsAsync()
        {
            ISet<Task> allCurrentTasks;

            lock (_deferralsLock)
            {
                if (_deferrals == null || !_deferrals.Any())
                {
                    return false;
                }

                // The tasks are copied under the lock and awaited outside it, because await is not
                // allowed inside a lock and continuations need the lock to remove themselves.
                allCurrentTasks = new HashSet<Task>(_deferrals.GetAll());
            }

            try
            {
                // If any task faults, WhenAll throws, and the catch below returns false, which
                // stops the finalizing loop.
                await Task.WhenAll(allCurrentTasks);

                lock (_deferralsLock)
                {
                    foreach (var deferralTask in allCurrentTasks)
                    {
                        _deferrals.RemoveAll(deferralTask);
                    }

                    // True when deferrals were added while this pass was waiting, which asks the
                    // caller for another pass.
                    return _deferrals.Any();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed waiting for deferral execution.", ex);
                return false;
            }
        }

        private async Task<bool> ProcessDeferralsForEventAsync(CoreDataChangedEventArgs eventArgs)
        {
            ISet<Task> currentEventTasks;

            lock (_deferralsLock)
            {
                // Args with no unfinished tasks return false, so awaiting finalization for them
                // finishes immediately.
                if (_deferrals == null || !_deferrals.TryGet(eventArgs, out var eventTasks))
                {
                    return false;
                }

                currentEventTasks = new HashSet<Task>(eventTasks);
            }

            try
            {
                await Task.WhenAll(currentEventTasks);

                lock (_deferralsLock)
                {
                    foreach (var deferralTask in currentEventTasks)
                    {
                        _deferrals.Remove(eventArgs, deferralTask);
                    }

                    return _deferrals.TryGet(eventArgs, out var _);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed waiting for deferral execution.", ex);
                return false;
            }
        }

        public void RaiseChangeEvent<TEventOwner, TEventArgs>(TEventOwner eventOwner, TEventArgs eventArgs) where TEventOwner : ICoreDataChangeEventOwner<TEventArgs> where TEventArgs : CoreDataChangedEventArgs
        {
            try
            {
                // Handler exceptions are logged with the owner's type name and not rethrown, so
                // one failing listener does not stop the others that follow.
                eventOwner.RaiseChangeEvent(eventArgs);
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed raising change event from {typeof(TEventOwner).Name}.", ex);
            }
        }

        public async Task RaiseChangeEventAndFinalizeDeferralsAsync<TEventOwner, TEventArgs>(TEventOwner eventOwner, TEventArgs eventArgs) where TEventOwner : ICoreDataChangeEventOwner<TEventArgs> where TEventArgs : CoreDataChangedEventArgs
        {
            RaiseChangeEvent(eventOwner, eventArgs);

            // Handlers register deferrals against these same args through
            // CoreDataChangedEventArgs.ExecuteDeferral, and this waits for them and any they add
            // in turn.
            await FinalizeDeferralsForEventAsync(eventArgs);
        }

        private class ValueChangeBatch
        {
            public readonly List<KeyValuePair<FieldName, ValueChangedEventArgs>> Changes = new List<KeyValuePair<FieldName, ValueChangedEventArgs>>();

            /// <summary>
            /// Keeps the first args seen per field; later changes to an already recorded field are
            /// dropped. The search is linear over the list.
            /// </summary>
            public void AddValueChange(FieldName fieldName, ValueChangedEventArgs eventArgs)
            {
                // If a value change already exists for this field name, don't try to add it (for performance).
                foreach (var change in Changes)
                {
                    if (change.Key == fieldName)
                    {
                        return;
                    }
                }

                Changes.Add(new KeyValuePair<FieldName, ValueChangedEventArgs>(fieldName, eventArgs));
            }

            public void MergeBatch(ValueChangeBatch finishedBatch)
            {
                foreach (var change in finishedBatch.Changes)
                {
                    AddValueChange(change.Key, change.Value);
                }
            }
        }

        /// <summary>
        /// Runs the finish action on Dispose, which is what closes a WithNoValueChange or
        /// WithSingleValueChange scope; each Dispose call runs it again.
        /// </summary>
        private class CoordinatedCoreDataChangeBlock<TParameter> : IDisposable
        {
            private readonly TParameter _parameter;
            private readonly Action<TParameter> _finishAction;

            public CoordinatedCoreDataChangeBlock(TParameter parameter, Action<TParameter> finishAction)
            {
                _parameter = parameter;
                _finishAction = finishAction;
            }

            public void Dispose()
            {
                _finishAction?.Invoke(_parameter);
            }
        }

        private static readonly ILogger Logger = LogManager.Get<CoreDataChangeCoordinator>();
    }
}
