using System;
using System.Threading;
using System.Threading.Tasks;

namespace LorleRix.Backend.Rest
{
    using Exceptions;
    using Session;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Base for rest backend implementations.
    /// </summary>
    public abstract class RestBackend<TRestBackend> : IRestBackend<TRestBackend> where TRestBackend : IRestBackend<TRestBackend>
    {
        /// <summary>
        /// Gets the backend session.
        /// </summary>
        protected readonly IBackendSession BackendSession;

        /// <summary>
        /// Gets the backend rest api.
        /// </summary>
        protected abstract RestApi RestApi { get; }
        
        /// <summary>
        /// When set, this overrides the session lookup for this instance only; InvokeOnSessionAsync
        /// sets it on a clone, so the original keeps using the backend session.
        /// </summary>
        private IRestSession _customRestSession;

        /// <summary>
        /// Gets the rest session that is used for the rest calls.
        /// </summary>
        /// <exception cref="InvalidSessionException"></exception>
        IRestSession IRestBackend<TRestBackend>.RestSession
        {
            get
            {
                // Throws InvalidSessionException here, while ExecuteCallAsync throws
                // NotSupportedOnBackendException for the same missing session.
                if (!TryGetRestSession(out IRestSession restSession))
                    throw new InvalidSessionException();
                return restSession;
            }
            
            // Setting null falls back to the backend session lookup in TryGetRestSession.
            set { _customRestSession = value; }
        }

        /// <summary>
        /// Gets whether this rest backend is available. This means whether the rest session is available.
        /// </summary>
        public bool Available => TryGetRestSession(out IRestSession _);

        /// <summary>
        /// Creates a new instance of RestBackend.
        /// </summary>
        protected RestBackend(IBackendSession backendSession)
        {
            BackendSession = backendSession;
        }

        /// <summary>
        /// Tries to get the rest session that is used for the rest calls.
        /// </summary>
        /// <param name="restSession">Return value.</param>
        private bool TryGetRestSession(out IRestSession restSession)
        {
            // A custom session always wins over the one resolved from the backend session for this
            // RestApi.
            if (_customRestSession != null)
            {
                restSession = _customRestSession;
                return true;
            }

            if (BackendSession.TryGetRestSession(RestApi, out restSession))
                return true;

            // Sets the out value to null explicitly so a failed lookup never returns a partly set
            // value.
            restSession = null;
            return false;
        }

        /// <summary>
        /// Executes a rest api call.
        /// </summary>
        /// <typeparam name="TResponse">Rest response type.</typeparam>
        /// <param name="restCall">Rest call.</param>
        /// <param name="ifNoneMatchEtag">The etag to use for caching.</param>
        /// <returns>Rest api response.</returns>
        protected async Task<TResponse> ExecuteCallAsync<TResponse>(RestCall<TResponse> restCall, string ifNoneMatchEtag = null, CancellationToken? cancellationToken = null)
        {
            // Unwraps the entity from the response, so the caller cannot see the status code or
            // error message.
            var restResponse = await ExecuteCallAsync<RestCall<TResponse>, RestResponse<TResponse>>(restCall, ifNoneMatchEtag, cancellationToken);
            return restResponse.Entity;
        }

        /// <summary>
        /// Executes a rest api call.
        /// </summary>
        /// <param name="restCall">Rest call.</param>
        /// <param name="ifNoneMatchEtag">The etag to use for caching.</param>
        /// <returns>Rest api response.</returns>
        protected async Task ExecuteCallAsync(RestCall restCall, string ifNoneMatchEtag = null, CancellationToken? cancellationToken = null)
        {
            await ExecuteCallAsync<RestCall, RestResponse>(restCall, ifNoneMatchEtag, cancellationToken);
        }

        /// <summary>
        /// Executes a rest api call.
        /// </summary>
        /// <param name="restCall">Rest call.</param>
        /// <param name="ifNoneMatchEtag">The etag to use for caching.</param>
        /// <returns>Rest api response.</returns>
        private async Task<TRestResponse> ExecuteCallAsync<TRestCall, TRestResponse>(TRestCall restCall, string ifNoneMatchEtag = null, CancellationToken? cancellationToken = null) where TRestCall : RestCallBase<TRestResponse>
        {
            // A missing session is reported as the feature being unsupported on this backend, not
            // as an invalid session.
            if (!TryGetRestSession(out IRestSession restSession))
                throw new NotSupportedOnBackendException();

            try
            {
                // Only calls that implement IETagRestCall take the ETag; for other calls it is
                // silently ignored. A null value clears any ETag left over from an earlier
                // execution of the same call object.
                if (restCall is IETagRestCall eTagRestCall)
                    eTagRestCall.IfNoneMatchEtag = ifNoneMatchEtag;

                return await restSession.ExecuteAsync(restCall, cancellationToken);
            }
            catch (MalformedResponseException ex)
            {
                // Converts malformed responses into BackendException so callers handle a single
                // exception type; all other exceptions pass through unchanged.
                throw new BackendException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Invokes a backend action with a temporary backend instance using the specified rest session.
        /// </summary>
        /// <param name="restSession">Rest session.</param>
        /// <param name="backendAction">Action to invoke.</param>
        public async Task InvokeOnSessionAsync(IRestSession restSession, Func<TRestBackend, Task> backendAction)
        {
            // Works on a clone so the custom session never leaks into this instance or into
            // concurrent calls made on it.
            var tempBackend = Clone();
            tempBackend.RestSession = restSession;
            await backendAction.Invoke(tempBackend);
        }

        /// <summary>
        /// Invokes a backend action with a temporary backend instance using the specified rest session.
        /// </summary>
        /// <typeparam name="T">Result type of the backend action.</typeparam>
        /// <param name="restSession">Rest session.</param>
        /// <param name="backendFunc">Action to invoke.</param>
        /// <returns>The result of the backend action.</returns>
        public async Task<T> InvokeOnSessionAsync<T>(IRestSession restSession, Func<TRestBackend, Task<T>> backendFunc)
        {
            var tempBackend = Clone();
            tempBackend.RestSession = restSession;
            return await backendFunc.Invoke(tempBackend);
        }

        /// <summary>
        /// Creates a new instance of the backend service.
        /// </summary>
        /// <returns>The new instance.</returns>
        protected abstract TRestBackend Clone();
    }
}
