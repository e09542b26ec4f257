/*
 * Defers an action by a fixed delay and can cancel it before it runs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelreRa.Util
{
	public interface IDelayedExecutor
	{
		void ExecuteDelayed();
		void Cancel();
	}

	public interface IDelayedExecutorFactory
	{
		/// <summary>
		/// The action gets a CancellationToken, and the delay is given in milliseconds.
		/// </summary>
		IDelayedExecutor CreateDelayedExecutor(Func<CancellationToken, Task> action, int delayMilliseconds);
	}
}
