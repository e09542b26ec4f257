/*
 * Creates IHttpExecutor instances that send each request through a new HttpClient with its own
 * HttpClientHandler. ExecuteAsync configures the handler from the request and endpoint. It then
 * uses the inherited CreateRequestMessageAsync to build the message with authentication and
 * cookies, and the inherited SendRequestAsync to send it. Failures are mapped: an
 * HttpRequestException caused by a WebException is replaced by WrapWebException's result,
 * cancellation passes through unchanged, and any other error becomes a generic
 * HttpRequestException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Http.Exceptions;
using LorleRix.Backend.Http.ServerCertificates;

namespace LorleRix.Backend.Http
{
  public class ManagedHttpExecutorFactory : IHttpExecutorFactory
  {
    public IHttpExecutor Create()
    {
      return new ManagedHttpExecutor();
    }

    private class ManagedHttpExecutor : HttpExecutorBase
    {
      public override async Task<HttpResponse> ExecuteAsync(Uri uri, HttpRequest request, HttpEndpoint endpoint, IEnumerable<Cookie> cookies, CancellationToken? cancellationToken = null)
      {
        try
        {
          var clientHandler = CreateHttpClientHandler(request, endpoint);
          var requestMessage = await CreateRequestMessageAsync(uri, request, clientHandler, endpoint.Authentication, cookies);
          // The timeout comes from the request, and a client built per call means the handler's
          // redirect and proxy settings apply to this request alone.
          var client = new HttpClient(clientHandler) {Timeout = request.Timeout};
          return await SendRequestAsync(request, cancellationToken, client, requestMessage);
        }
        catch (HttpRequestException exception)
        {
          // Only exceptions caused by a WebException are rewrapped; all others are rethrown with
          // their stack intact.
          var webException = exception.InnerException as WebException;
          if (webException != null)
            throw WrapWebException(uri, webException);
          throw;
        }
        catch (OperationCanceledException)
        {
          // Cancellation is caught before the general handler so it is not turned into "Unexpected
          // error.".
          throw;
        }
        catch (Exception exception)
        {
          throw new HttpRequestException("Unexpected error.", exception);
        }
      }

      private HttpClientHandler CreateHttpClientHandler(HttpRequest request, HttpEndpoint endpoint)
      {
        // Cookie handling is off in the handler; the cookies passed to ExecuteAsync reach the
        // message through CreateRequestMessageAsync instead.
        var handler = new HttpClientHandler
        {
          UseCookies = false,
          AllowAutoRedirect = request.FollowRedirects
        };
        // The proxy and GZip decompression are set only when the handler reports support for them;
        // otherwise the handler defaults remain.
        if (endpoint.Proxy != null && handler.SupportsProxy)
          handler.Proxy = endpoint.Proxy;
        if (handler.SupportsAutomaticDecompression)
          handler.AutomaticDecompression = DecompressionMethods.GZip;
        return handler;
      }
    }
  }
}
