/*
 * Runs the script handlers that a form definition declares for its Edit, Apply and Change events,
 * against the form view model's script context. When the form loads in edit mode, it wires each
 * Change handler to field value changes or context item changes through registration objects, then
 * runs the Edit handlers. A change notification queues its handler at most once, and only the
 * caller that takes the execution lock without waiting drains the queue; other callers return and
 * leave their handler to that drain. FinishEventsAsync waits for a running drain to release the
 * lock. OnUnload detaches every registration and nulls the queue state, after which further
 * notifications are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Form.Event;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Data.Context;
using DorvaLin.Core.Framework.Scripting.Data.Context.Items;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Form
{
    internal class FormEventExecutor
    {
        private static readonly ILogger Logger = LogManager.Get<FormEventExecutor>();
        /// <summary>
        /// Held by the pass that is draining the change queue, so only one drain runs at a time;
        /// FinishEventsAsync also takes it to wait for that pass.
        /// </summary>
        private readonly SemaphoreSlim _changeEventExecutionLock = new SemaphoreSlim(1);
        private readonly IFormViewModel _formViewModel;
        /// <summary>
        /// Guards the queue, the set and the registration list. It is taken with a blocking Wait
        /// and held only for short bookkeeping, never while a script runs.
        /// </summary>
        private readonly SemaphoreSlim _changeEventQueueLock = new SemaphoreSlim(1);
        private readonly IWindowManager _windowManager;

        /// <summary>
        /// Null before an edit-mode load and again after OnUnload.
        /// </summary>
        private IList<IChangeEventRegistration> _changeEventRegistrations;
        /// <summary>
        /// Holds handlers that are queued or were dequeued in the current pass. A trigger for a
        /// handler already in this set is dropped, even while that handler is running.
        /// ClearHandlers trims the set after each pass.
        /// </summary>
        private ISet<FormChangeEventHandlerDefinition> _changeHandlerCurrentSet;
        /// <summary>
        /// Pending change handlers in trigger order.
        /// </summary>
        private Queue<FormChangeEventHandlerDefinition> _changeHandlerQueue;

        internal FormEventExecutor(IWindowManager windowManager, IFormViewModel formViewModel)
        {
            _windowManager = windowManager;
            _formViewModel = formViewModel;
        }

        /// <summary>
        /// Outside edit mode nothing is wired or run. Registration comes first, so data changes
        /// made by the Edit scripts can already reach the change handlers.
        /// </summary>
        internal async Task OnLoadAsync()
        {
            if (_formViewModel.SourceIntent?.Mode == FormState.Edit)
            {
                RegisterChangeEventHandlers();
                await ExecuteEditEventsAsync().ConfigureAwait(false);
            }
        }

        internal void OnUnload()
        {
            UnregisterChangeEventHandlers();
        }

        /// <summary>
        /// Takes the execution lock and releases it at once; the only effect is to wait until any
        /// drain pass currently holding the lock has finished.
        /// </summary>
        internal async Task FinishEventsAsync()
        {
            await _changeEventExecutionLock.WaitAsync().ConfigureAwait(false);
            try
            {
            }
            finally
            {
                _changeEventExecutionLock.Release();
            }
        }

        private async Task ExecuteEditEventsAsync()
        {
            var hadException = false;
            // Every Edit handler runs even if an earlier one throws, but only one error notice is
            // shown per load.
            foreach (var eventHandler in GetEventHandlers(FormEventType.Edit))
            {
                try
                {
                    await ExecuteHandlerAsync(eventHandler).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // ExecuteHandlerAsync has already logged the error. Here it only becomes a
                    // notice and is not rethrown, so OnLoadAsync completes normally.
                    if (!hadException) ShowErrorNotification(Strings.FormEventOnEditFailedMessage);
                    hadException = true;
                }
            }
        }

        private void RegisterChangeEventHandlers()
        {
            // Without a Context no registrations are made and the queue stays null, so
            // TryEnqueueChangeHandler rejects every later trigger. The check also guards the
            // TryGetPrimaryName call made during field registration.
            if (_formViewModel.Context == null)
            {
                return;
            }

            _changeHandlerQueue = new Queue<FormChangeEventHandlerDefinition>();
            _changeHandlerCurrentSet = new HashSet<FormChangeEventHandlerDefinition>();
            _changeEventRegistrations = new List<IChangeEventRegistration>();

            // Change entries that are not FormChangeEventHandlerDefinition instances are skipped.
            foreach (var changeEventHandler in GetEventHandlers(FormEventType.Change).OfType<FormChangeEventHandlerDefinition>())
            {
                RegisterChangeEventHandler(changeEventHandler);
            }
        }

        private void RegisterChangeEventHandler(FormChangeEventHandlerDefinition changeEventHandler)
        {
            // Each argument gets its own registration, so a handler with two arguments can be
            // triggered from two sources; the current set merges such triggers into one run.
            foreach (var changeEventArgument in changeEventHandler.Arguments)
            {
                RegisterChangeEventHandlerArgument(changeEventHandler, changeEventArgument);
            }
        }

        private void RegisterChangeEventHandlerArgument(FormChangeEventHandlerDefinition changeEventHandler, FormChangeEventArgument changeEventArgument)
        {
            // Argument types other than Field and ContextItem get no registration.
            switch (changeEventArgument.Type)
            {
                case FormChangeEventArgumentType.Field:
                    RegisterFieldChangeEventHandler(changeEventHandler, changeEventArgument.Field);
                    break;
                case FormChangeEventArgumentType.ContextItem:
                    RegisterContextItemChangeEventHandler(changeEventHandler, changeEventArgument.ContextItem);
                    break;
            }
        }

        private void RegisterFieldChangeEventHandler(FormChangeEventHandlerDefinition changeEventHandler, FieldProperty fieldProperty)
        {
            var contextItemName = fieldProperty.ContextItemName;
            // A field with no context item name falls back to the context's primary item name. If
            // there is none, the registration looks up the empty or null name as given.
            if (string.IsNullOrEmpty(contextItemName) && _formViewModel.Context.TryGetPrimaryName(out var primaryName))
            {
                contextItemName = primaryName;
            }
            
            // The callback starts HandleChangeEventAsync and does not wait for it to finish
            // (Forget), so the data change that raised the event does not wait on the script.
            var registration = new FieldChangeEventRegistration(_formViewModel.ScriptContext.DataContext, contextItemName,
                fieldProperty.Name, () => HandleChangeEventAsync(changeEventHandler).Forget());
            registration.Register();
            _changeEventRegistrations.Add(registration);
        }

        private void RegisterContextItemChangeEventHandler(FormChangeEventHandlerDefinition changeEventHandler, DataObjectContextItemProperty dataObjectContextItemProperty)
        {
            var registration = new ContextItemChangeEventRegistration(_formViewModel.ScriptContext.DataContext,
                dataObjectContextItemProperty.ContextItemName, () => HandleChangeEventAsync(changeEventHandler).Forget());
            registration.Register();
            _changeEventRegistrations.Add(registration);
        }

        /// <summary>
        /// Example: A and B are triggered close together. The first caller queues A, takes the lock
        /// and runs A. The second caller queues B, fails the zero-wait attempt and returns. The
        /// first caller's inner loop then dequeues B and runs it.
        /// </summary>
        private async Task HandleChangeEventAsync(FormChangeEventHandlerDefinition changeEventHandler)
        {
            // If handler has been queued before, do not queue or execute it, but return instead as it will get executed eventually
            if (!TryEnqueueChangeHandler(changeEventHandler))
            {
                return;
            }

            // First, try to acquire execution lock without waiting
            while (await _changeEventExecutionLock.WaitAsync(TimeSpan.Zero).ConfigureAwait(false))
            {
                // Reset on each pass, so at most one error notice is shown per pass even if
                // several handlers fail.
                var hadException = false;
                try
                {
                    while (TryDequeueChangeHandler(out var queuedChangeHandler))
                    {
                        try
                        {
                            await ExecuteHandlerAsync(queuedChangeHandler).ConfigureAwait(false);
                        }
                        catch (Exception)
                        {
                            if (!hadException)
                                ShowErrorNotification(Strings.FormEventOnChangeFailedMessage);
                            hadException = true;
                        }
                    }

                    // Trims the set to what is still queued, so handlers run in this pass can be
                    // triggered again.
                    ClearHandlers();
                }
                finally
                {
                    // The lock is released before the recheck. A handler queued after the last
                    // dequeue had its caller fail the zero wait, and without this loop it would
                    // sit queued until some later trigger.
                    _changeEventExecutionLock.Release();
                }

                // Handlers enqueued after the drain loop ended are drained in another pass.
                if (!HasQueuedChangeHandlers())
                {
                    break;
                }
            }
        }

        private bool HasQueuedChangeHandlers()
        {
            // Synchronous wait, so this blocks the calling thread briefly instead of yielding.
            _changeEventQueueLock.Wait();
            try
            {
                return _changeHandlerQueue != null && _changeHandlerQueue.Count > 0;
            }
            finally
            {
                _changeEventQueueLock.Release();
            }
        }

        private bool TryEnqueueChangeHandler(FormChangeEventHandlerDefinition changeEventHandler)
        {
            // Enqueue and set insertion happen under one lock, so two concurrent triggers for the
            // same handler cannot both queue it.
            _changeEventQueueLock.Wait();
            try
            {
                // Returns false after unload, when the queue is null, and for duplicates, so a
                // false result does not always mean another run is coming.
                if (_changeHandlerQueue == null || _changeHandlerCurrentSet == null ||
                    _changeHandlerCurrentSet.Contains(changeEventHandler))
                {
                    return false;
                }

                _changeHandlerQueue.Enqueue(changeEventHandler);
                _changeHandlerCurrentSet.Add(changeEventHandler);
                return true;
            }
            finally
            {
                _changeEventQueueLock.Release();
            }
        }

        private bool TryDequeueChangeHandler(out FormChangeEventHandlerDefinition changeEventHandler)
        {
            changeEventHandler = null;

            _changeEventQueueLock.Wait();
            try
            {
                if (_changeHandlerQueue != null && _changeHandlerQueue.Count > 0)
                {
                    changeEventHandler = _changeHandlerQueue.Dequeue();
                }

                // An empty or null queue yields false with a null handler, which ends the drain
                // loop.
                return changeEventHandler != null;
            }
            finally
            {
                _changeEventQueueLock.Release();
            }
        }

        private void ClearHandlers()
        {
            _changeEventQueueLock.Wait();
            try
            {
                // Null checks because the executor may have been unloaded while a drain was
                // in progress. Handlers enqueued after the drain loop ended stay queued and pending.
                if (_changeHandlerQueue != null)
                {
                    // Example: set {A, B, C} with queue [C] becomes {C}. A and B, which ran in
                    // this pass, can be queued again, while C stays guarded against a duplicate.
                    _changeHandlerCurrentSet?.IntersectWith(_changeHandlerQueue);
                }
            }
            finally
            {
                _changeEventQueueLock.Release();
            }
        }

        /// <summary>
        /// Runs under the queue lock, so a concurrent enqueue sees either the full state or nulls,
        /// never a half-cleared one. A drain already in progress finds a null queue and stops.
        /// </summary>
        private void UnregisterChangeEventHandlers()
        {
            _changeEventQueueLock.Wait();
            try
            {
                _changeHandlerQueue?.Clear();
                _changeHandlerCurrentSet?.Clear();

                if (_changeEventRegistrations != null)
                {
                    foreach (var registration in _changeEventRegistrations)
                    {
                        // Each registration detaches from the data context's Added and Removed
                        // events and from the item it was watching.
                        registration.Unregister();
                    }

                    _changeEventRegistrations.Clear();
                }

                _changeHandlerQueue = null;
                _changeHandlerCurrentSet = null;
                _changeEventRegistrations = null;
            }
            finally
            {
                _changeEventQueueLock.Release();
            }
        }

        /// <summary>
        /// Returns false when the form is not in edit mode or has no Apply handlers, and true when
        /// every handler ran without error. All handlers run even after a failure. The first
        /// exception is rethrown at the end, and no notification is shown here.
        /// </summary>
        internal async Task<FormEventExecutionResult> ExecuteApplyEventsAsync()
        {
            if (_formViewModel.SourceIntent?.Mode != FormState.Edit)
            {
                return new FormEventExecutionResult(false);
            }

            // Materialized once so that Any and the loop do not enumerate the definition's
            // sequence twice.
            var eventHandlers = GetEventHandlers(FormEventType.Apply).ToArray();
            if (!eventHandlers.Any())
            {
                return new FormEventExecutionResult(false);
            }

            Exception exceptionToThrow = null;

            foreach (var eventHandler in eventHandlers)
            {
                try
                {
                    await ExecuteHandlerAsync(eventHandler).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    if (exceptionToThrow == null)
                    {
                        exceptionToThrow = e;
                    }
                }
            }

            if (exceptionToThrow != null)
            {
                throw exceptionToThrow;
            }

            return new FormEventExecutionResult(true);
        }

        private IEnumerable<FormEventHandlerDefinition> GetEventHandlers(FormEventType eventType)
        {
            // A missing definition or events section gives an empty sequence, so load and apply do
            // nothing for such forms.
            return _formViewModel.Definition?.Events?.GetEventHandlers(eventType) ?? Enumerable.Empty<FormEventHandlerDefinition>();
        }

        private async Task ExecuteHandlerAsync(FormEventHandlerDefinition eventHandler)
        {
            try
            {
                // A new script instance is created for every run, including each change trigger.
                var scriptInstance = _formViewModel.ScriptContext.CreateScriptInstance(eventHandler.Script);

                // Edit, Apply and Change handlers all run with this same option set.
                var options = new ScriptExecutionOptions
                {
                    CoreDataObjectsWritable = true
                };

                await scriptInstance.ExecuteAsync(options).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Logs and rethrows, leaving each caller to decide whether to notify, collect or
                // swallow the error.
                Logger.Error("Failed executing form event.", e);
                throw;
            }
        }

        private void ShowErrorNotification(string message)
        {
            _windowManager.ShowNotification(new NotificationViewModel(message, "notification_icon_error", null));
        }

        private interface IChangeEventRegistration
        {
            void Register();
            void Unregister();
        }

        /// <summary>
        /// Watches ValueChanged on one field of the named item's data object. If the item has no
        /// data object when it is registered, nothing is subscribed for it until the item is added
        /// again.
        /// </summary>
        private class FieldChangeEventRegistration : ContextItemBasedChangeEventRegistration<IScriptDataContextItemWithDataObject>
        {
            private readonly FieldName _fieldName;

            public FieldChangeEventRegistration(IScriptDataContext scriptDataContext, string contextItemName, FieldName fieldName, Action changeAction)
                : base(scriptDataContext, contextItemName, changeAction)
            {
                _fieldName = fieldName;
            }

            protected override void RegisterToContextItem(IScriptDataContextItemWithDataObject contextItem)
            {
                if (contextItem.DataObject != null)
                {
                    contextItem.DataObject[_fieldName].ValueChanged += OnFieldValueChanged;
                }
            }

            protected override void UnregisterFromContextItem(IScriptDataContextItemWithDataObject contextItem)
            {
                if (contextItem.DataObject != null)
                {
                    contextItem.DataObject[_fieldName].ValueChanged -= OnFieldValueChanged;
                }
            }

            private void OnFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
            {
                ExecuteChangeAction();
            }
        }

        /// <summary>
        /// Watches the whole item's Changed event, for items that support change detection.
        /// </summary>
        private class ContextItemChangeEventRegistration : ContextItemBasedChangeEventRegistration<IScriptDataContextItemWithChangeDetection>
        {
            public ContextItemChangeEventRegistration(IScriptDataContext scriptDataContext, string contextItemName, Action changeAction)
                : base(scriptDataContext, contextItemName, changeAction)
            {
            }

            protected override void RegisterToContextItem(IScriptDataContextItemWithChangeDetection contextItem)
            {
                contextItem.Changed += OnChangeDetected;
            }

            protected override void UnregisterFromContextItem(IScriptDataContextItemWithChangeDetection contextItem)
            {
                contextItem.Changed -= OnChangeDetected;
            }

            private void OnChangeDetected(object sender, EventArgs eventArgs)
            {
                ExecuteChangeAction();
            }
        }

        /// <summary>
        /// Subscribes to the data context's Added and Removed events as well as to the item itself.
        /// This way an item that appears later, or is replaced, gets hooked or unhooked by name.
        /// </summary>
        private abstract class ContextItemBasedChangeEventRegistration<TContextItem> : IChangeEventRegistration
            where TContextItem : IScriptDataContextItem
        {
            private readonly IScriptDataContext _scriptDataContext;
            private readonly string _contextItemName;
            private readonly Action _changeAction;

            protected abstract void RegisterToContextItem(TContextItem contextItem);
            protected abstract void UnregisterFromContextItem(TContextItem contextItem);

            protected ContextItemBasedChangeEventRegistration(IScriptDataContext scriptDataContext, string contextItemName, Action changeAction)
            {
                _scriptDataContext = scriptDataContext;
                _contextItemName = contextItemName;
                _changeAction = changeAction;
            }

            public void Register()
            {
                // Without a data context both Register and Unregister do nothing.
                if (_scriptDataContext == null)
                {
                    return;
                }

                _scriptDataContext.Added += OnContextItemAdded;
                _scriptDataContext.Removed += OnContextItemRemoved;

                // The item may not exist yet; OnContextItemAdded subscribes once it is added.
                if (TryGetContextItem(out var contextItem))
                {
                    RegisterToContextItem(contextItem);
                }
            }

            public void Unregister()
            {
                if (_scriptDataContext == null)
                {
                    return;
                }

                _scriptDataContext.Added -= OnContextItemAdded;
                _scriptDataContext.Removed -= OnContextItemRemoved;

                if (TryGetContextItem(out var contextItem))
                {
                    UnregisterFromContextItem(contextItem);
                }
            }

            private void OnContextItemAdded(object sender, IScriptDataContextItem contextItem)
            {
                if (!ContextItemNameMatches(contextItem.Name))
                {
                    return;
                }

                // An item with a matching name but of another type gets no subscription, yet the
                // availability check below can still fire the change action.
                if (contextItem is TContextItem specificContextItem)
                {
                    RegisterToContextItem(specificContextItem);
                }

                // Adding an available item counts as a change, so handlers also run when an item
                // with a matching name is added.
                if (contextItem.Available)
                {
                    ExecuteChangeAction();
                }
            }

            private void OnContextItemRemoved(object sender, IScriptDataContextItem contextItem)
            {
                if (!ContextItemNameMatches(contextItem.Name))
                {
                    return;
                }

                if (contextItem is TContextItem specificContextItem)
                {
                    UnregisterFromContextItem(specificContextItem);
                }

                // Removing an item that is still available also triggers the handler.
                if (contextItem.Available)
                {
                    ExecuteChangeAction();
                }
            }

            protected void ExecuteChangeAction()
            {
                _changeAction();
            }

            private bool TryGetContextItem(out TContextItem contextItem)
            {
                contextItem = default(TContextItem);
                // A null data context yields false through the null-coalescing fallback.
                return _scriptDataContext?.TryGetContextItem(_contextItemName, out contextItem) ?? false;
            }

            private bool ContextItemNameMatches(string contextItemName)
            {
                // Names match case-insensitively, e.g. "Order" matches "ORDER".
                return string.Equals(contextItemName, _contextItemName, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
