/*
 * Declares the low-level sender that runs one request against a URI and endpoint with a given set
 * of cookies, plus a factory that creates such senders.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace LorleRix.Backend.Http
{
    public interface IHttpExecutor
    {
        Task<HttpResponse> ExecuteAsync(Uri uri, HttpRequest request, HttpEndpoint endpoint, IEnumerable<Cookie> cookies, CancellationToken? cancellationToken = null);
    }

    public interface IHttpExecutorFactory
    {
        IHttpExecutor Create();
    }
}
