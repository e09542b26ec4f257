/*
 * Turns the program's own HttpRequest into an HttpRequestMessage, sends it through an HttpClient
 * passed in by a derived executor, and converts the reply into an HttpResponse or a typed
 * exception. CreateRequestMessageAsync attaches the body, authentication, headers and cookies.
 * SendRequestAsync maps transport failures and unaccepted statuses to exceptions, then copies
 * response headers and cookies into the result. A successful body either streams back to the
 * caller or, when the request names an output file, is written to that file and the response is
 * returned without content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using Newtonsoft.Json;
using LorleRix.Backend.Http.Authentication;
using LorleRix.Backend.Http.Exceptions;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Http {
	public abstract class HttpExecutorBase : IHttpExecutor {

		public abstract Task<HttpResponse> ExecuteAsync(Uri uri, HttpRequest request, HttpEndpoint endpoint, IEnumerable<Cookie> cookies, CancellationToken? cancellationToken = null);

		protected async Task<HttpRequestMessage> CreateRequestMessageAsync(Uri uri, HttpRequest request,
			HttpClientHandler clientHandler, IHttpAuthentication authentication, IEnumerable<Cookie> cookies) {
			var requestMessage = new HttpRequestMessage(request.Method, uri);
			// Only POST and PUT get a body. The writer callback takes priority over the stream
			// provider, and with neither an empty Stream.Null content is attached, so content
			// headers still have a Content to land on.
			if (request.Method == HttpMethod.Post || request.Method == HttpMethod.Put) {
				if (request.EntityStreamWriter != null) {
					requestMessage.Content = new StreamWriterContent(request.EntityStreamWriter);
				}
				else if (request.EntityStreamProvider != null) {
					var stream = await request.EntityStreamProvider();
					requestMessage.Content = new StreamContent(stream);
				}
				else {
					requestMessage.Content = new StreamContent(Stream.Null);
				}
			}
			// Authentication may change both the message and the handler; it is skipped when null.
			authentication?.Apply(requestMessage, clientHandler);
			AddHeaders(request, requestMessage);
			// Null cookies add nothing, and an empty sequence joins to an empty string, which
			// AddRequestCookies also skips.
			if (cookies != null) {
				AddRequestCookies(cookies, requestMessage);
			}
			return requestMessage;
		}

		private static void AddHeaders(HttpRequest request, HttpRequestMessage requestMessage) {
			foreach (var header in request.Headers) {
				// Content headers are added with validating Add, so a malformed value throws here.
				// Every other header, and any content header on a bodiless request, goes to the
				// request headers through TryAddWithoutValidation instead.
				if (IsContentHeader(header) && requestMessage.Content != null) {
					requestMessage.Content.Headers.Add(header.Name, header.Value);
				}
				else {
					requestMessage.Headers.TryAddWithoutValidation(header.Name, header.Value);
				}
			}
		}

		private static bool IsContentHeader(HttpHeader header) {
			var name = header.Name;
			// Any name starting with "Content" (Content-Type, Content-Length, Content-Encoding and
			// so on) counts, plus three other entity headers.
			return name.StartsWith("Content", StringComparison.OrdinalIgnoreCase)
			       || name.Equals("Allow", StringComparison.OrdinalIgnoreCase)
			       || name.Equals("Expires", StringComparison.OrdinalIgnoreCase)
			       || name.Equals("Last-Modified", StringComparison.OrdinalIgnoreCase);
		}

		private void AddRequestCookies(IEnumerable<Cookie> cookies, HttpRequestMessage requestMessage) {
			// Names and values are joined without escaping, so cookies a=1 and b=2 become the
			// single header "a=1; b=2".
			var cookieHeaders = cookies.Select(cookie => $"{cookie.Name}={cookie.Value}");
			var cookieHeader = string.Join("; ", cookieHeaders);
			if (!string.IsNullOrEmpty(cookieHeader)) {
				requestMessage.Headers.TryAddWithoutValidation("Cookie", cookieHeader);
			}
		}

		protected async Task<HttpResponse> SendRequestAsync(HttpRequest request, CancellationToken? cancellationToken,
			HttpClient client, HttpRequestMessage requestMessage) {
			// With an output file, SendAsync returns as soon as headers arrive, so the body can be
			// streamed to the file instead of being buffered in memory first.
			var saveToFile = request.OutputFile != null;
			var httpCompletion = saveToFile ? HttpCompletionOption.ResponseHeadersRead : HttpCompletionOption.ResponseContentRead;
			HttpResponseMessage httpResponseMessage;
			try {
				if (cancellationToken != null) {
					httpResponseMessage = await client.SendAsync(requestMessage, httpCompletion, cancellationToken.Value);
				}
				else {
					httpResponseMessage = await client.SendAsync(requestMessage, httpCompletion);
				}
			}
			catch (OperationCanceledException e) {
				// A cancellation that the caller's token did not request, such as HttpClient's own
				// timeout firing, is reported as HttpRequestTimeoutException. A cancellation the
				// caller did request is rethrown unchanged.
				if (cancellationToken == null || !cancellationToken.Value.IsCancellationRequested) {
					throw new HttpRequestTimeoutException(requestMessage.RequestUri, e);
				}
				throw;
			}
			catch (WebException e) {
				throw WrapWebException(requestMessage.RequestUri, e);
			}
			// Unaccepted responses are disposed after being turned into an exception. When
			// FollowRedirects is false, 302 and 301 are accepted so the caller can read the
			// redirect itself.
			if (!HasSuccessStatusCode(request, httpResponseMessage)) {
				using (httpResponseMessage) {
					throw await CreateStatusExceptionAsync(requestMessage.RequestUri, httpResponseMessage);
				}
			}
			HttpResponse result;
			var resultHeaders = new HttpHeaderCollection();
			if (saveToFile) {
				// In the file case the result carries no content stream; the body goes to
				// request.OutputFile instead.
				result = new HttpResponse(httpResponseMessage.StatusCode, null, resultHeaders);
				await SaveContentToFile(request, httpResponseMessage, cancellationToken);
			}
			else {
				var code = httpResponseMessage.StatusCode;
				// The content stream is handed to the caller and the response message is not
				// disposed here.
				var content = await httpResponseMessage.Content.ReadAsStreamAsync();
				result = new HttpResponse(code, content, resultHeaders);
			}
			ProcessHeaders(httpResponseMessage, result, resultHeaders);
			return result;
		}

		private bool HasSuccessStatusCode(HttpRequest request, HttpResponseMessage response) {
			var successResponse =
				response.IsSuccessStatusCode
				|| (!request.FollowRedirects
				    && (response.StatusCode == HttpStatusCode.Redirect || response.StatusCode == HttpStatusCode.Moved));

			return successResponse;
		}

		protected Exception WrapWebException(Uri uri, WebException webException) {
			// A 407 from a proxy becomes a status exception before WebExceptionStatus is
			// considered.
			if ((webException.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.ProxyAuthenticationRequired) {
				return new HttpRequestStatusException(uri, HttpStatusCode.ProxyAuthenticationRequired, null);
			}
			switch (webException.Status) {
				case WebExceptionStatus.ConnectFailure:
					return new HttpRequestConnectionException(uri, "Cannot connect to host.", webException);
				case WebExceptionStatus.NameResolutionFailure:
					return new HttpRequestConnectionException(uri, "Failed resolving host.", webException);
				case WebExceptionStatus.Timeout:
					return new HttpRequestTimeoutException(uri, webException);
				default:
					return new HttpRequestNoConnectionException(uri, webException);
			}
		}

		private static void ProcessHeaders(HttpResponseMessage response, HttpResponse result, HttpHeaderCollection resultHeaders) {
			ProcessHeaders(response.Headers, result, resultHeaders);
			ProcessHeaders(response.Content?.Headers, result, resultHeaders);
			if (response.Content?.Headers != null) {
				result.ContentType =
					new ContentType(response.Content.Headers.ContentType?.MediaType, response.Content.Headers.ContentType?.CharSet);
				// Content-Length is added from the parsed length only when the header loop did not
				// already put it in result.Headers.
				if (!result.Headers.Contains("Content-Length") && response.Content.Headers.ContentLength.HasValue) {
					resultHeaders.Add("Content-Length", response.Content.Headers.ContentLength.ToString());
				}
			}
		}

		private static void ProcessHeaders(System.Net.Http.Headers.HttpHeaders headers, HttpResponse result,
			HttpHeaderCollection resultHeaders) {
			if (headers == null) {
				return;
			}
			foreach (var h in headers) {
				// Only the first value of a multi-valued header is kept; Set-Cookie values are
				// also copied in full to result.Cookies below.
				var value = h.Value?.FirstOrDefault();
				if (value != null) {
					resultHeaders.Add(h.Key, value);
				}
			}
			IEnumerable<string> cookies;
			if (headers.TryGetValues("Set-Cookie", out cookies)) {
				result.Cookies = cookies.ToArray();
			}
		}

		private static async Task SaveContentToFile(HttpRequest request, HttpResponseMessage response,
			CancellationToken? cancellationToken) {
			var outputFile = request.OutputFile;
			using (var readStream = await response.Content.ReadAsStreamAsync()) {
				await outputFile.WriteStreamAsync(readStream, cancellationToken);
			}
			// The file's content type is set only after the whole body has been written.
			outputFile.ContentType =
				new ContentType(response.Content.Headers.ContentType?.MediaType, response.Content.Headers.ContentType?.CharSet);
		}

		private async Task<Exception> CreateStatusExceptionAsync(Uri uri, HttpResponseMessage response) {
			// 401 and 500 get dedicated exceptions; any other unaccepted status becomes a plain
			// status exception with no message.
			switch (response.StatusCode) {
				case HttpStatusCode.Unauthorized:
					return CreateAuthenticationException(uri, response);
				case HttpStatusCode.InternalServerError:
					return await CreateInternalServerErrorExceptionAsync(uri, response);
				default:
					return new HttpRequestStatusException(uri, response.StatusCode, null);
			}
		}

		private Exception CreateAuthenticationException(Uri uri, HttpResponseMessage response) {
			string failureReason = null;
			IEnumerable<string> values;
			// The first value of this header becomes the failure reason; without it the reason
			// stays null.
			if (response.Headers.TryGetValues("X-Auth-Failure-Reason", out values)) {
				failureReason = values.FirstOrDefault();
			}
			return new HttpRequestAuthenticationException(uri, failureReason);
		}

		private async Task<Exception> CreateInternalServerErrorExceptionAsync(Uri uri, HttpResponseMessage response) {
			// The 500 response body becomes the exception message; if reading it fails, the
			// exception carries no message.
			try {
				var responseContent = await response.Content.ReadAsStringAsync();
				return new HttpRequestStatusException(uri, HttpStatusCode.InternalServerError, responseContent);
			}
			catch {
				return new HttpRequestStatusException(uri, HttpStatusCode.InternalServerError, null);
			}
		}

		/// <summary>
		/// Body content produced by a callback that writes straight into the outgoing stream at
		/// send time.
		/// </summary>
		protected class StreamWriterContent : HttpContent {
			private readonly Func<Stream, Task> _entityStreamWriter;

			public StreamWriterContent(Func<Stream, Task> entityStreamWriter) {
				_entityStreamWriter = entityStreamWriter;
			}

			protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context) {
				await _entityStreamWriter(stream);
			}

			/// <summary>
			/// Returning false reports the length as unknown, so no Content-Length is computed up
			/// front.
			/// </summary>
			protected override bool TryComputeLength(out long length) {
				length = 0;
				return false;
			}
		}
	}

	/// <summary>
	/// Immutable name and value pair; AddHeaders routes it to content or request headers by its
	/// name.
	/// </summary>
	public class HttpHeader {
		public string Name { get; }
		public string Value { get; }
		public HttpHeader(string name, string value) {
			Name = name;
			Value = value;
		}
	}
}
