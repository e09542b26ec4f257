/*
 * Wraps a script outcome that is either an immediate value, an exception or a task that may still
 * be running. An immediate value is stored with a null task. An exception becomes a faulted task
 * and is logged at once. A task argument gets a continuation that logs it only if it faults.
 * TryGet reads a finished value without blocking, and GetAsync always returns a task.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Logging;

namespace DorvaLin.Core.Framework.Scripting
{
    internal static class ScriptResult
    {
        private static readonly ILogger Logger = LogManager.Get(nameof(ScriptResult));

        public static void LogException(Exception exception)
        {
            Logger.Error("Script returned an error.", exception);
        }
    }

    public class ScriptResult<T>
    {
        /// <summary>
        /// An immediate value has no task, so it is never pending or failed.
        /// </summary>
        public bool IsPending => _resultTask != null && !_resultTask.IsCompleted;

        public bool IsFailed => _resultTask != null && _resultTask.IsFaulted;

        /// <summary>
        /// Null when there is no task or the task has not faulted; otherwise the first inner
        /// exception of the task's aggregate.
        /// </summary>
        internal Exception Exception => UnwrapException(_resultTask?.Exception);

        private readonly Task<T> _resultTask;
        private readonly T _result;

        internal ScriptResult(T result)
        {
            _result = result;
            _resultTask = null;
        }

        internal ScriptResult(Exception exception)
        {
            // A null exception gives a successful task with the default value, so IsFailed stays
            // false.
            if (exception != null)
            {
                _resultTask = Task.FromException<T>(exception);

                ScriptResult.LogException(exception);
            }
            else
            {
                _resultTask = Task.FromResult<T>(default(T));
            }

            _result = default(T);
        }

        internal ScriptResult(Task<T> resultTask)
        {
            // The options limit the continuation to faulted tasks, so a fault is logged once and
            // success or cancellation logs nothing; a null task leaves the result acting as an
            // immediate default value.
            resultTask?.ContinueWith(task =>
                {
                    var exception = task.Exception;
                    if (exception != null)
                    {
                        ScriptResult.LogException(exception);
                    }
                }, TaskContinuationOptions.ExecuteSynchronously | TaskContinuationOptions.NotOnCanceled |
                   TaskContinuationOptions.NotOnRanToCompletion);

            _resultTask = resultTask;
            _result = default(T);
        }

        public bool TryGet(out T result)
        {
            if (_resultTask == null)
            {
                result = _result;
                return true;
            }

            // Pending, faulted and canceled tasks all give false and the default value.
            if (_resultTask.Status == TaskStatus.RanToCompletion)
            {
                result = _resultTask.Result;
                return true;
            }

            result = default(T);
            return false;
        }

        public Task<T> GetAsync()
        {
            // An immediate value is wrapped in a completed task so callers can always await.
            return _resultTask ?? Task.FromResult<T>(_result);
        }

        private Exception UnwrapException(Exception exception)
        {
            if (exception is AggregateException aggregateException)
            {
                // AggregateException.InnerException is the first of its inner exceptions; any
                // others are dropped.
                return aggregateException.InnerException;
            }
            return exception;
        }
    }
}
