/*
 * Executes typed REST calls with optional cancellation, and composes URIs from a relative path,
 * query and fragment.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LorleRix.Backend.Rest
{
	public interface IRestSession
	{
		Task<TRestResponse> ExecuteAsync<TRestResponse>(RestCallBase<TRestResponse> restCall, CancellationToken? cancellationToken = null);
		string Path { get; }
		Uri ComposeUri(string relativePathQueryAndFragment);
	}
}
