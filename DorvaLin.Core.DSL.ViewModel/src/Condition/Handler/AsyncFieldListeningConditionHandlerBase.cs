using System;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    /// <summary>
    ///   Evaluates the <see cref="ICondition" /> value based on the value change of the specified <see cref="ICoreField" />.
    /// </summary>
    public abstract class AsyncFieldListeningConditionHandlerBase : FieldListeningConditionHandlerBase
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly object                _executionLock = new object();

        private Task<bool> _resultTask;

        /// <inheritdoc />
        public AsyncFieldListeningConditionHandlerBase(IMainThreadDispatcher mainThreadDispatcher)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
        }

        #region Overrides of FieldListeningConditionHandlerBase

        /// <inheritdoc />
        protected sealed override bool CalculateConditionResult(ICoreDataObject coreDataObject, IProgressTracker progressTracker)
        {
            // The lock keeps the pending task and its reset on field change consistent when
            // evaluation and change notification run on different threads.
            lock (_executionLock)
            {
                // Try to execute the condition handler asynchronous if the result was not calculated yet.
                if (_resultTask == null)
                {
                    // The task is started once and reused until a field changes, so repeated
                    // evaluations do not start duplicate computations.
                    _resultTask = ExecuteConditionHandlerAsync(coreDataObject);
                }

                // Handle the task result only if it was calculated already.
                if (_resultTask.Status == TaskStatus.RanToCompletion)
                {
                    bool conditionResult = _resultTask.Result;
                    return conditionResult;
                }

                // Start another task to notify the ui if the result was calculated.
                NotifyOnResultTaskCompletionAsync(progressTracker)
                    .Forget();

                // Until the background result is ready the condition reports false; a later
                // value-change notification triggers re-evaluation, which then reads the finished
                // task.
                return false;
            }
        }

        /// <inheritdoc />
        protected override void OnFieldValueChanged()
        {
            base.OnFieldValueChanged();

            lock (_executionLock)
            {
                // A field change discards the pending task so the next evaluation recalculates
                // with the new values.
                _resultTask = null;
            }
        }

        #endregion

        #region Methods

        private async Task<bool> ExecuteConditionHandlerAsync(ICoreDataObject coreDataObject)
        {
            #region Execute

            try
            {
                // Any exception from the subclass computation is turned into false, so the stored
                // task never faults.
                return await CalculateConditionResultAsync(coreDataObject);
            }
            catch
            {
                return false;
            }

            #endregion
        }

        private async Task NotifyOnResultTaskCompletionAsync(IProgressTracker progressTracker)
        {
            #region Execute

            // Start the progress indicator if any.
            if (_resultTask == null)
            {
                return;
            }

            if (progressTracker != null)
            {
                _mainThreadDispatcher.Invoke(progressTracker.Start);
            }

            try
            {
                // Awaiting here means the progress indicator stays visible for the whole
                // computation, and the finally block stops it even if the await throws.
                await _resultTask;
            }
            finally
            {
                // Stop the progress indicator.
                if (progressTracker != null)
                {
                    _mainThreadDispatcher.Invoke(progressTracker.Finish);
                }
            }

            // Inform that the value has changed.
            NotifyValueChange();

            #endregion
        }

        #endregion

        /// <summary>
        ///   Logic to evaluate the <see cref="ICondition" /> value asynchronous.
        /// </summary>
        /// <param name="coreDataObject">The data object that contains the field as instance of type <see cref="ICoreDataObject" />.</param>
        /// <returns>A Task representing the completion condition computation. This task returns <code>true</code> if the condition should be set; <code>false</code> otherwise.</returns>
        protected abstract Task<bool> CalculateConditionResultAsync(ICoreDataObject coreDataObject);
    }
}
