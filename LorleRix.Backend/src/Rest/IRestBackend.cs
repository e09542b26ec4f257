/*
 * Runs caller actions against a TRestBackend for a given REST session, either returning a plain
 * task or a typed result.
 */
using System;
using System.Threading.Tasks;

namespace LorleRix.Backend.Rest
{
	public interface IRestBackend<out TRestBackend>
	{
		Task InvokeOnSessionAsync(IRestSession restSession, Func<TRestBackend, Task> backendAction);
		Task<T> InvokeOnSessionAsync<T>(IRestSession restSession, Func<TRestBackend, Task<T>> backendFunc);

		bool Available { get; }
		IRestSession RestSession { get; set; }
	}
}
