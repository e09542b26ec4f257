using System;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Framework.Common.Threading;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    /// <summary>
    /// A dependent field handler that executes to calculate its value asynchronously when its dependency requests its value.
    /// It will return a not yet calculated default value and replace it with an <see cref="IChangeNotifyingFieldHandler.Changed"/> event after the actual value was calculated.
    /// You should instead use a simple <see cref="ComputedFieldHandler{TFieldValue}"/> if possible to avoid complexity when possible.
    /// </summary>
    public abstract class AsyncComputedFieldHandler<TFieldValue> : ComputedFieldHandler<TFieldValue>,
        IChangeNotifyingFieldHandler
    {
        /// <summary>
        /// Logger instance for this type.
        /// </summary>
        private static readonly ILogger Logger =
            LogManager.Get(nameof(AsyncComputedFieldHandler<TFieldValue>));

        /// <summary>
        /// The to be used main thread dispatcher.
        /// </summary>
        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        /// <summary>
        /// The cached value. If no value was cached yet, default(<typeparamref name="TFieldValue"/>).
        /// </summary>
        private TFieldValue _cachedValue;

        /// <summary>
        /// Whether a cached value exists.
        /// </summary>
        private bool _useCachedValue;

        /// <summary>
        /// An already running task for optimizing concurrency. Will be <see langword="null"/> if no task is running.
        /// </summary>
        private Task<TFieldValue> _runningTask;

        /// <summary>
        /// Internal custom <see cref="GetValue"/> method that delivers the field value.
        /// To be implemented by specializations; asynchronous access.
        /// </summary>
        /// <param name="dataObject">IDataObject.</param>
        /// <param name="dependentFields">IDependentFields.</param>
        /// <returns>The field value.</returns>
        protected abstract ValueTask<TFieldValue> GetValueAsync(IDataObject dataObject,
            IDependentFields dependentFields);

        /// <summary>
        /// Occurs when a value is changed.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Initializes a new instance of <see cref="AsyncComputedFieldHandler{TFieldValue}"/> class.
        /// </summary>
        /// <param name="mainThreadDispatcher">The to be used mainthread dispatcher.</param>
        protected AsyncComputedFieldHandler(IMainThreadDispatcher mainThreadDispatcher)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
        }

        /// <summary>
        /// Internal custom <see cref="GetValue"/> method that delivers the field value.
        /// To be implemented by specializations.
        /// </summary>
        /// <param name="dataObject">IDataObject.</param>
        /// <param name="dependentFields">IDependentFields.</param>
        /// <returns>The field value.</returns>
        protected sealed override TFieldValue GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            // Once computed or started, the same value is returned until a dependency change
            // clears the flag. This also stops every read from starting a new task.
            if (_useCachedValue)
                return _cachedValue;

            // The flag is set before calling, so a re-entrant read during GetValueAsync returns
            // the current cache instead of starting a second computation.
            _useCachedValue = true;

            var valueTask = GetValueAsync(dataObject, dependentFields);
            // A synchronous result is stored at once with no Changed event, because the caller
            // receives it directly.
            if (valueTask.IsCompletedSuccessfully)
            {
                _runningTask = null;
                _cachedValue = valueTask.Result;
            }
            else
            {
                Task<TFieldValue> task = valueTask.AsTask();
                // The task is remembered so the continuation can tell whether a newer computation
                // has replaced it.
                _runningTask = task;

                task.ContinueWith(continuedTask =>
                {
                    // A different running task means a newer computation started after a
                    // dependency change, so this result is outdated.
                    bool hasValueChangedWhileRunning = _runningTask != continuedTask;
                    if (!hasValueChangedWhileRunning)
                        _runningTask = null;

                    if (continuedTask.IsFaulted)
                    {
                        // On failure the previous cached value stays and no Changed event is
                        // raised.
                        Logger.Error($"Failed getting async value for field {FieldName}.", continuedTask.Exception);
                        return;
                    }

                    // Since the threading is currently not clean we might have a dependency change happening while this is not completed.
                    if (hasValueChangedWhileRunning)
                    {
                        return;
                    }

                    _cachedValue = continuedTask.Result;
                    // Changed is raised on the main thread because listeners may update the UI.
                    _mainThreadDispatcher.Invoke(RaiseChanged);
                });
            }

            // When the task is still running, this returns the previous or default value. The real
            // value arrives later through Changed.
            return _cachedValue;
        }

        private void RaiseChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public override void OnDependencyChanged(IFieldHandlerField field, DependentDataType changedDependencyType,
            ValueChangedEventArgs dependentFieldValueChangedEventArgs)
        {
            // The next read recomputes. Any task still running is ignored once the new computation
            // replaces _runningTask.
            _useCachedValue = false;
            base.OnDependencyChanged(field, changedDependencyType, dependentFieldValueChangedEventArgs);
        }
    }
}
