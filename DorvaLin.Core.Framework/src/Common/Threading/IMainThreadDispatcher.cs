/*
 * Runs work on the main thread through Invoke, through an awaitable InvokeAsync that returns a
 * value, or through Post.
 */
using System;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Threading
{
    public interface IMainThreadDispatcher
    {
        void Invoke(Action action);

        Task<T> InvokeAsync<T>(Func<T> func);

        void Post(Action action);
    }
}
