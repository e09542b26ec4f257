using System;
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Base.Interface
{
    /// <summary>
    /// Gathers delays, interval checks and fire-and-forget calls behind one interface so shared
    /// code can run on any platform.
    /// </summary>
    public interface ICrossDispatcher
    {
        /// <summary>
        /// Returns a task that completes after the specified delay has elapsed.
        /// </summary>
        /// <param name="delay">The delay.</param>
        /// <param name="cancellationToken">Cancellation token ton cancel the delay execution</param>
        /// <returns></returns>
        Task DelayAsync(TimeSpan delay, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Enforces the specified interval after which given action should be repeated. Sample usage scenario
        /// 
        ///  var sessionUpdated = DateTime.Now;
        ///  while (_session.Token.Finished)
        ///  {
        ///      await _dispatcher.ExecuteIfIntervalPassedAsync(() = > UpdateDataAsync(), _sessionUpdated, TimeSpan.FromSeconds(30));
        ///      await _dispatcher.DelayAsync(TimeSpan.FromSeconds(15));
        ///  }
        /// </summary>
        /// <param name="func">The function to call for upadating.</param>
        /// <param name="lastExecuteTime">The dateTime, when function was last called.</param>
        /// <param name="interval">The interval to wait between the function calls.</param>
        /// <returns></returns>
        Task<bool> ExecuteIfIntervalPassedAsync(Func<Task> func, DateTime? lastExecuteTime, TimeSpan interval);

        /// <summary>
        /// Invokes the callback on the UI thread without awaiting for it's responce.
        /// </summary>
        /// <param name="func">The callback function to execute.</param>
        void ExecuteAndForget(Func<Task> func);

        /// <summary>
        /// Executes the given async function inside a new task, particulary useful for dispatching a synchronization operation not to block the caller 
        /// (for instance to allow an animation to be performed simultaneously)
        /// </summary>
        /// <param name="func">The async function to execute.</param>
        Task ExecuteInNewTaskAsync(Func<Task> func);
    }
}
