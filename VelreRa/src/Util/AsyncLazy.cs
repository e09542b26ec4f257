using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace VelreRa.Util
{
    /// <summary>
    /// Async version of <see cref="Lazy{T}"/>.
    /// </summary>
    /// <typeparam name="T">Generic type T.</typeparam>
    public class AsyncLazy<T> : Lazy<Task<T>>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncLazy{T}"/> class.
        /// </summary>
        /// <param name="valueFactory">ValueFactory.</param>
        public AsyncLazy(Func<T> valueFactory) : base(() => Task.Factory.StartNew(valueFactory))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncLazy{T}"/> class.
        /// </summary>
        /// <param name="taskFactory">TaskFactory.</param>
        public AsyncLazy(Func<Task<T>> taskFactory) : base(() => Task.Factory.StartNew(taskFactory).Unwrap())
        {
        }

        /// <summary>
        /// Gets the awaiter.
        /// </summary>
        /// <returns>The awaiter.</returns>
        public TaskAwaiter<T> GetAwaiter()
        {
            // Awaiting the instance forces the Lazy to run its factory once; every later await
            // shares the same task, including a faulted one.
            return Value.GetAwaiter();
        }

        /// <summary>
        /// Attempts to retrieve the value of the <see cref="AsyncLazy{T}"/> if it was created.
        /// </summary>
        /// <param name="value">Retrieved value.</param>
        /// <returns><c>true</c> if the value of the <see cref="AsyncLazy{T}" /> has been
        /// retrieved; otherwise, <c>false</c></returns>
        public bool TryGetCreatedValue(out T value)
        {
            // Only a task that ran to completion counts; a faulted or cancelled task returns false
            // instead of throwing from Result.
            if (IsValueCreated && Value.Status == TaskStatus.RanToCompletion)
            {
                // Result cannot block here because the status check above proves the task has
                // finished.
                value = Value.Result;
                return true;
            }

            value = default(T);
            return false;
        }

        /// <summary>
        /// Tries to get the created task of the <see cref="AsyncLazy{T}"/>.
        /// </summary>
        /// <param name="value">The created task.</param>
        /// <returns>True if the value has been created; otherwise false.</returns>
        public bool TryGetCreatedTask(out Task<T> value)
        {
            // IsValueCreated is checked first so that reading Value never starts the factory as a
            // side effect.
            value = IsValueCreated ? Value : null;
            return value != null;
        }
    }
}
