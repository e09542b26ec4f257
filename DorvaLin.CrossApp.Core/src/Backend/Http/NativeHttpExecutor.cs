/*
 * Runs one HTTP request through a platform-native client handler, timing it and turning each
 * failure into a log entry, a reachability signal and a thrown exception. ExecuteAsync wraps
 * ExecuteRequest, which builds a fresh handler through GetHttpClientHandler, applies the endpoint
 * proxy, creates the request message and sends it through a new HttpClient. A successful call
 * reports the server as reachable, while connection failures report it unreachable and also log
 * the device's network state. Exceptions that reach the final catch are converted by
 * NativeHttpExceptionWrapper before being thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using VelreRa.Logging;

using LorleRix.Backend.Http;
using LorleRix.Backend.Http.Exceptions;
using LorleRix.Backend.Http.ServerCertificates;

using DorvaLin.CrossApp.Core.Backend.Http.Client;
using DorvaLin.Core.Base.Backend;
using DorvaLin.Core.Base.Interface.DeviceInfo;

namespace DorvaLin.CrossApp.Core.Backend.Http
{
	public class NativeHttpExecutor : HttpExecutorBase
	{
		/// <summary>
		/// Only calls lasting strictly longer than this are warned about, so 5000 ms is not logged
		/// but 5001 ms is.
		/// </summary>
		private const Int64 MINIMUM_LOGGED_CALL_MSECS = 5000;

		private static readonly ILogger Logger = LogManager.Get<NativeHttpExecutor>();

		private readonly INativeHttpClientHandlerFactory _nativeHttpClientHandlerFactory;
		private readonly IServerReachabilityObserver _serverReachabilityObserver;
		private readonly IDeviceInfoProvider _deviceInfoProvider;

		public NativeHttpExecutor(INativeHttpClientHandlerFactory nativeHttpClientHandlerFactory, IServerReachabilityObserver serverReachabilityObserver, IDeviceInfoProvider deviceInfoProvider)
		{
			_nativeHttpClientHandlerFactory = nativeHttpClientHandlerFactory;
			_serverReachabilityObserver = serverReachabilityObserver;
			_deviceInfoProvider = deviceInfoProvider;
		}

		/// <summary>
		/// Each typed catch logs and rethrows the same exception object with its stack intact. Only
		/// the last catch throws a different exception, so callers see native failures as converted
		/// HTTP exceptions. A null cancellationToken is passed on unchanged.
		/// </summary>
		public override async Task<HttpResponse> ExecuteAsync(Uri uri, HttpRequest request, HttpEndpoint endpoint, IEnumerable<Cookie> cookies, CancellationToken? cancellationToken = null)
		{
			Stopwatch callStopwatch = null;
			try
			{
				callStopwatch = new Stopwatch();
				callStopwatch.Start();
				var result = await ExecuteRequest(uri, request, endpoint, cookies, cancellationToken);
				callStopwatch.Stop();

				if (callStopwatch.ElapsedMilliseconds > MINIMUM_LOGGED_CALL_MSECS)
				{
					LogLongRunningCall(uri, callStopwatch.ElapsedMilliseconds, request);
				}

				// This line runs only after a response came back, so reachability is signalled
				// after any long-running warning and never for a failed call.
				_serverReachabilityObserver.ServerIsReachable();
				return result;
			}
			catch (OperationCanceledException)
			{
				// Stop is skipped when the awaited call throws, so the elapsed time here is read
				// from a still-running stopwatch, up to the moment the cancellation reached this
				// catch.
				LogCancellation(uri, callStopwatch.ElapsedMilliseconds, request);
				throw;
			}
			catch (HttpRequestTimeoutException httpRequestTimeoutException)
			{
				LogTimeout(uri, callStopwatch.ElapsedMilliseconds, request, httpRequestTimeoutException);
				// The network state is logged for a timeout, but reachability is left unchanged,
				// unlike the two connection cases below.
				_deviceInfoProvider.LogNetworkState();
				throw;
			}
			catch (HttpRequestNoConnectionException httpRequestNoConnectionException)
			{
				LogConnectionLoss(uri, request, httpRequestNoConnectionException);
				_deviceInfoProvider.LogNetworkState();
				_serverReachabilityObserver.ServerIsUnreachable();
				throw;
			}
			catch (HttpRequestConnectionException httpRequestConnectionException)
			{
				LogGeneralException(uri, request, httpRequestConnectionException);
				_deviceInfoProvider.LogNetworkState();
				_serverReachabilityObserver.ServerIsUnreachable();
				throw;
			}
			catch (HttpRequestStatusException httpRequestStatusException)
			{
				// A 404 goes through LogHttpStatus, which stays silent if the request suppresses
				// not-found errors. Other codes of 400 and up are logged with the exception. Codes
				// below 400, such as 304, are rethrown without any log entry.
				if (httpRequestStatusException.StatusCode == HttpStatusCode.NotFound)
				{
					LogHttpStatus(uri, request, httpRequestStatusException.StatusCode);
				}
				else if ((int)httpRequestStatusException.StatusCode >= 400)
				{
					// But for everything else, we want to log.
					LogGeneralException(uri, request, httpRequestStatusException);
				}

				throw;
			}
			catch (HttpRequestException httpRequestException)
			{
				// We already wrapped this exception a layer below, so just log and rethrow.
				LogGeneralException(uri, request, httpRequestException);
				throw;
			}
			catch (Exception exception)
			{
				LogGeneralException(uri, request, exception);
				// When Wrap creates a new exception, the original survives only as its inner
				// exception.
				throw WrapException(uri, exception);
			}
		}

		private Exception WrapException(Uri uri, Exception exception)
		{
			Exception nativeWrappedException = NativeHttpExceptionWrapper.Wrap(uri, exception);

			// Going by Wrap, this result comes from a WebException whose status is not
			// ConnectFailure, NameResolutionFailure or Timeout. Connection, name-resolution and
			// timeout results are returned without touching reachability.
			if (nativeWrappedException is HttpRequestNoConnectionException)
			{
				_serverReachabilityObserver.ServerIsUnreachable();
			}

			return nativeWrappedException;
		}

		private async Task<HttpResponse> ExecuteRequest(Uri uri, HttpRequest request, HttpEndpoint endpoint, IEnumerable<Cookie> cookies, CancellationToken? cancellationToken)
		{
			// Each call gets its own handler and HttpClient, so proxy, timeout and server-trust
			// settings never carry over between requests.
			NativeHttpClientHandler httpClientHandler = GetHttpClientHandler(request, endpoint.CustomServerTrust);

			// Without an endpoint proxy, the handler keeps whatever proxy the factory gave it.
			if (endpoint.Proxy != null)
			{
				httpClientHandler.Proxy = endpoint.Proxy;
			}

			var requestMessage = await CreateRequestMessageAsync(uri, request, httpClientHandler, endpoint.Authentication, cookies);
			// The timeout is set on both the handler and the client, so either layer applies the
			// request's value.
			var httpClient = new HttpClient(httpClientHandler)
			{
				Timeout = request.Timeout
			};

			return await SendRequestAsync(request, cancellationToken, httpClient, requestMessage);
		}

		private NativeHttpClientHandler GetHttpClientHandler(HttpRequest request, ServerTrustConfiguration customServerTrust)
		{
			var httpClientHandler = _nativeHttpClientHandlerFactory.Create();

			//
			// This is a cure for iOS problems when a proxy is active on the device.
			// We don't usually have any problems to call our backend via BASIC authentication, that's why
			// we disable caching for all other devices as well.
			//
			httpClientHandler.DisableCaching = true;

			httpClientHandler.Timeout = request.Timeout;

			httpClientHandler.CustomServerTrust = customServerTrust;

			httpClientHandler.AllowAutoRedirect = request.FollowRedirects;

			// Only GZip is requested, and only when the handler reports support; otherwise
			// AutomaticDecompression keeps the handler's default.
			if (httpClientHandler.SupportsAutomaticDecompression)
			{
				httpClientHandler.AutomaticDecompression = DecompressionMethods.GZip;
			}

			return httpClientHandler;
		}

		private void LogLongRunningCall(Uri uri, Int64 msecs, HttpRequest httpRequest)
		{
			var msg = $@"Long running call: It took {msecs} ms to {httpRequest.Method.Method} ""{uri}""";
			Logger.Warn(msg);
		}

		private void LogCancellation(Uri uri, Int64 msecs, HttpRequest httpRequest)
		{
			var msg = $@"Call was cancelled: {httpRequest.Method.Method} ""{uri}"" ran for {msecs} ms before being"
				+ $" cancelled.";
			Logger.Error(msg);
		}

		private void LogTimeout(Uri uri, Int64 msecs, HttpRequest httpRequest, Exception exception)
		{
			var msg = $@"Call was timed out: {httpRequest.Method.Method} ""{uri}"" ran for {msecs} ms before timing"
				+ $" out. Timeout is set to {httpRequest.Timeout.TotalMilliseconds} ms on this call.";
			Logger.Error(msg, exception);
		}

		private void LogConnectionLoss(Uri uri, HttpRequest httpRequest, Exception exception)
		{
			var msg = $@"Connection lost when executing call: {httpRequest.Method.Method} ""{uri}""";
			Logger.Error(msg, exception);
		}

		private void LogHttpStatus(Uri uri, HttpRequest httpRequest, HttpStatusCode statusCode)
		{
			// Suppression applies to 404 alone, and only when the request asks for it; any other
			// status passed here is always logged.
			if (statusCode == HttpStatusCode.NotFound && httpRequest.SuppressLoggingNotFoundErrors)
			{
				return;
			}

			var msg = $@"Call returned {(int)statusCode} {statusCode}: {httpRequest.Method.Method} ""{uri}""";
			Logger.Error(msg);
		}

		private void LogGeneralException(Uri uri, HttpRequest httpRequest, Exception exception)
		{
			var msg = $@"Call failed: {httpRequest.Method.Method} ""{uri}""";
			Logger.Error(msg, exception);
		}
	}
}
