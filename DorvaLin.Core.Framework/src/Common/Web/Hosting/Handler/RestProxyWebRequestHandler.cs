/*
 * Forwards an incoming web request to the backend REST server and relays the answer. HandleAsync
 * first needs a REST session, then CreateHttpRequest builds the outgoing request under the session
 * path plus the proxy path, with headers filtered and Origin and Referer rewritten from local to
 * remote addresses. After the backend call, the body stream is passed through, and response
 * headers are filtered, with Location rewritten from remote back to local. The rewrite helpers
 * share GetPossibleUrls, which lists each base address with and without its default port.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content;
using LorleRix.Backend.Http;
using LorleRix.Backend.Http.Exceptions;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Session;
using HttpStatusCode = System.Net.HttpStatusCode;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Handler
{
	public class RestProxyWebRequestHandler :
		IWebRequestHandler
	{
		private static readonly ILogger Logger = LogManager.Get<RestProxyWebRequestHandler>();
		/// <summary>
		/// Client headers named here are dropped, matched case-insensitively. Host and the product
		/// key header are set by this handler, so client copies would duplicate them, and client
		/// Authorization is never forwarded.
		/// </summary>
		private static readonly HashSet<string> SuppressedRequestHeaderNames = new HashSet<string>(
			StringComparer.OrdinalIgnoreCase)
		{
			"Accept-Encoding",
			"Authorization",
			"X-ZALDETOR-PRODUCT-KEY",
			"Connection",
			"Host",
		};
		/// <summary>
		/// These backend headers are not relayed. Content-Type reaches the client through the
		/// content object built in HandleAsync instead.
		/// </summary>
		private static readonly HashSet<string> SuppressedResponseHeaderNames = new HashSet<string>(
			StringComparer.OrdinalIgnoreCase)
		{
			"Connection",
			"Content-Encoding",
			"Content-Length",
			"Content-Type",
			"Transfer-Encoding",
		};
		private readonly IBackendSession _backendSession;
		private readonly IProductKeyProvider _productKeyProvider;
		/// <summary>
		/// Segments joined with "/" and placed after the REST session path in every remote path.
		/// </summary>
		private readonly WebPath _proxyPath;

		public RestProxyWebRequestHandler(IBackendSession backendSession, IProductKeyProvider productKeyProvider, WebPath proxyPath)
		{
			_backendSession = backendSession;
			_productKeyProvider = productKeyProvider;
			_proxyPath = proxyPath;
		}

		public async Task<IWebResponse> HandleAsync(IWebRequest request, WebPath relevantPath)
		{
			// Without a REST session for this context, no remote address can be built, so the
			// client gets a 500 at once.
			if (!_backendSession.TryGetRestSession(RestApi.Context, out var restSession))
			{
				return WebResponse.CreateInternalServerError();
			}

			// This call sits outside the try, so an exception while building the request
			// propagates to the caller instead of becoming a status code.
			var remoteRequest = CreateHttpRequest(request, restSession, relevantPath);
			try
			{
				var remoteResponse = await _backendSession.HttpSession
					.ExecuteAsync(remoteRequest)
					.ConfigureAwait(false);

				// The backend body stream and its content type are handed on without buffering.
				var remoteResponseContent = new StreamWebResponseContent(
					remoteResponse.Content,
					remoteResponse.ContentType);
				var remoteResponseHeaders = CreateResponseHeaders(
					request,
					restSession,
					remoteResponse.Headers,
					relevantPath);

				return WebResponse.CreateWithStatusCode(
					remoteResponse.HttpStatusCode,
					remoteResponseContent,
					remoteResponseHeaders);
			}
			catch (HttpRequestStatusException remoteEx)
			{
				// A backend error status is mirrored to the client, with no body.
				return WebResponse.CreateWithStatusCode(remoteEx.StatusCode);
			}
			catch (HttpRequestException)
			{
				// Transport failures become a 500 without logging; only unexpected exceptions
				// below are logged.
				return WebResponse.CreateWithStatusCode(HttpStatusCode.InternalServerError);
			}
			catch (Exception ex)
			{
				Logger.Error("Failed handling REST proxy request.", ex);
				return WebResponse.CreateWithStatusCode(HttpStatusCode.InternalServerError);
			}
		}

		private HttpRequest CreateHttpRequest(IWebRequest request, IRestSession restSession, WebPath relevantPath)
		{
			var remoteRequest = new HttpRequest(CreateRemoteRestPath(restSession, relevantPath.ToString()))
				{
					Method = new HttpMethod(request.Method),
					FollowRedirects = false,
				};
			CreateRequestHeaders(request, restSession, remoteRequest.Headers, relevantPath);

			// A body is attached only when BodyLength is positive. The copy runs inside the writer
			// delegate, not while the request is built.
			if (request.BodyLength > 0)
			{
				remoteRequest.EntityStreamWriter = async targetStream =>
				{
					await request.CopyBodyToAsync(targetStream).ConfigureAwait(false);
				};
			}
			return remoteRequest;
		}

		private void CreateRequestHeaders(
			IWebRequest request,
			IRestSession restSession,
			HttpHeaderCollection remoteRequestHeaders,
			WebPath relevantPath)
		{
			// Adding the destination's "Host" header based on the properties of the remote HTTP session setup,
			// allows additionally that an non-default port setting will be get emitted. 
			remoteRequestHeaders.Add(new HttpHeader("Host", $"{_backendSession.HttpSession.ServerHost}:{_backendSession.HttpSession.ServerPort}"));
			// The product key is always added, and the client's own product key header is skipped
			// by the filter below.
			remoteRequestHeaders.Add(new HttpHeader("X-ZALDETOR-PRODUCT-KEY", _productKeyProvider.Get(false, false)));

			foreach (var header in request.Headers)
			{
				if (SuppressedRequestHeaderNames.Contains(header.Name))
				{
					continue;
				}

				var effectiveHeader = header;
				if (string.Equals("Origin", header.Name, StringComparison.OrdinalIgnoreCase))
				{
					if (GetPossibleLocalUrls(request, string.Empty)
						.Any(possibleUrl => string.Equals(header.Value, possibleUrl, StringComparison.OrdinalIgnoreCase)))
					{
						effectiveHeader = new HttpHeader("Origin", CreateRemoteUrl(string.Empty));
					}
				}
				else if (string.Equals("Referer", header.Name, StringComparison.OrdinalIgnoreCase))
				{
					// Referer is a prefix match against the local base address followed by "/",
					// and a matching value is mapped to the same resource under the remote REST
					// path.
					if (GetPossibleLocalUrls(request, "/")
						.Any(possibleUrl => header.Value.StartsWith(possibleUrl, StringComparison.OrdinalIgnoreCase)))
					{
						effectiveHeader = new HttpHeader(
							"Referer",
							RewriteToRemoteUrl(header.Value, request, restSession, relevantPath));
					}
				}

				remoteRequestHeaders.Add(effectiveHeader);
			}
		}

		private HttpHeaderCollection CreateResponseHeaders(
			IWebRequest request,
			IRestSession restSession,
			IReadOnlyHttpHeaderCollection remoteResponseHeaders,
			WebPath relevantPath)
		{
			var responseHeaders = new HttpHeaderCollection();
			foreach (var header in remoteResponseHeaders)
			{
				var effectiveHeader = header;
				// Location is rewritten before the suppression check, so the filter tests the
				// rewritten header.
				if (string.Equals("Location", header.Name, StringComparison.OrdinalIgnoreCase))
				{
					effectiveHeader = new HttpHeader(
						"Location",
						RewriteToLocalUrl(header.Value, request, restSession, relevantPath));
				}

				if (!SuppressedResponseHeaderNames.Contains(effectiveHeader.Name))
				{
					responseHeaders.Add(effectiveHeader);
				}
			}
			return responseHeaders;
		}

		private string RewriteToLocalUrl(string remoteUrl, IWebRequest request, IRestSession restSession, WebPath relevantRequestPath)
		{
			// A value without any "/" cannot hold one of the candidate prefixes, so it is returned
			// unchanged.
			if (!remoteUrl.Contains('/'))
			{
				return remoteUrl;
			}

			var remotePath = CreateRemoteRestPath(restSession, string.Empty);
			// Candidates are the bare remote REST path, for path-only Location values, then the
			// absolute remote forms.
			var possibleRemoteUrls = new[]
				{
					remotePath,
				}
				.Concat(GetPossibleRemoteUrls(remotePath));

			var relativeRequestPath = relevantRequestPath.ToString();
			foreach (var possibleRemoteUrl in possibleRemoteUrls)
			{
				if (remoteUrl.StartsWith(possibleRemoteUrl, StringComparison.OrdinalIgnoreCase))
				{
					var absoluteUri = request.AbsoluteUri.ToString();
					var index = absoluteUri.LastIndexOf(relativeRequestPath, StringComparison.OrdinalIgnoreCase);
					if (index >= 0)
					{
						return absoluteUri.Substring(0, index) + remoteUrl.Substring(possibleRemoteUrl.Length);
					}
				}
			}
			return remoteUrl;
		}

		private string RewriteToRemoteUrl(string localUrl, IWebRequest request, IRestSession restSession, WebPath relevantRequestPath)
		{
			// Assumption: the request URI points to somewhere in the proxy path. What should be
			// replaced to the remote instead of the request URI beginning until the start of the
			// proxy path?
			var requestPath = request.Path;
			// Everything in request.Path before the last occurrence of the relevant path is taken
			// as where this handler is mounted locally. If it is not found, the URL stays
			// unchanged.
			var index = requestPath.LastIndexOf(relevantRequestPath.ToString(), StringComparison.OrdinalIgnoreCase);
			if (index < 0)
			{
				return localUrl;
			}

			foreach (var possibleLocalUrl in GetPossibleLocalUrls(request, requestPath.Substring(0, index)))
			{
				if (localUrl.StartsWith(possibleLocalUrl, StringComparison.OrdinalIgnoreCase))
				{
					var remotePath = CreateRemoteRestPath(restSession, localUrl.Substring(possibleLocalUrl.Length));
					return CreateRemoteUrl(remotePath);
				}
			}
			return localUrl;
		}

		private IEnumerable<string> GetPossibleLocalUrls(IWebRequest request, string path)
		{
			var absoluteUri = request.AbsoluteUri;
			if (absoluteUri == null)
			{
				// With no absolute URI there are no candidates, so Origin and Referer are passed
				// through unchanged.
				return Enumerable.Empty<string>();
			}
			return GetPossibleUrls(absoluteUri.Scheme, absoluteUri.Host, absoluteUri.Port, path);
		}

		private IEnumerable<string> GetPossibleRemoteUrls(string path)
		{
			return GetPossibleUrls(
				_backendSession.HttpSession.Secure ? "https" : "http",
				_backendSession.HttpSession.ServerHost,
				_backendSession.HttpSession.ServerPort,
				path);
		}

		private IEnumerable<string> GetPossibleUrls(string scheme, string host, int port, string path)
		{
			// Lazily yields the explicit-port form first. The form without a port is added only
			// for http on 80 or https on 443, because clients may write either form.
			yield return $"{scheme}://{host}:{port}{path}";
			if ((string.Equals(scheme, "http", StringComparison.OrdinalIgnoreCase) && port == 80) ||
				(string.Equals(scheme, "https", StringComparison.OrdinalIgnoreCase) && port == 443))
			{
				yield return scheme + "://" + host + path;
			}
		}

		private string CreateRemoteRestPath(IRestSession restSession, string path)
		{
			// The parts are concatenated without an added separator between the session path and
			// the proxy path, so restSession.Path must supply its own trailing slash. For example,
			// "/rest/" with proxy segment "api" and path "x" gives "/rest/api/x".
			return restSession.Path + string.Join("/", _proxyPath) + "/" + path;
		}

		private string CreateRemoteUrl(string path)
		{
			var remoteScheme = _backendSession.HttpSession.Secure ? "https" : "http";
			var remoteHost = _backendSession.HttpSession.ServerHost;
			var remotePort = _backendSession.HttpSession.ServerPort;
			// The port is always written explicitly, even a default one, and path is appended
			// straight after it, so it must be empty or start with "/".
			return $"{remoteScheme}://{remoteHost}:{remotePort}{path}"; 
		}
	}
}
