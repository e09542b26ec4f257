/*
 * Turns low-level exceptions and unsuccessful HTTP responses into the backend exception types, and
 * maps some of those types back to status codes. WrapException runs a fixed chain of predicates,
 * and the first one that matches picks the wrapper. Several predicates compare the runtime type's
 * full name against the string constants rather than testing the type. CreateNotSuccessException
 * switches on the status code and, only for 500 and 401, reads the body or the auth header through
 * private helpers. All members are static and share only the read-only constants and regexes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using VelreRa.Extensions;
using LorleRix.Backend.Interface.Http.Exception;

namespace LorleRix.Backend.Interface.Http
{
	public class BackendExceptionWrapper
	{
		#region Exceptions thrown by an underlying HTTP client implementation (vendor specific)

		// Exceptions here are usually thrown by Java objects (e.g. crash of network connection)
		// To be able to catch those a full namespace needs to be used (e.g. "Java.Net.UnknownHostException")

		private const string JAVA_SOCKET_EXCEPTION = "Java.Net.SocketException";
		private const string JAVA_IO_EXCEPTION = "Java.IO.IOException";
		private const string JAVA_UNKNOWNHOST_EXCEPTION = "Java.Net.UnknownHostException";
		private const string JAVA_NO_ROUTE_TO_HOST_EXCEPTION = "Java.Net.NoRouteToHostException";
		private const string JAVA_CONNECT_EXCEPTION = "Java.Net.ConnectException";
		private const string JAVA_URI_SYNTAX_EXCEPTION = "Java.Net.URISyntaxException";
		private const string JAVA_MALFORMED_URL_EXCEPTION = "Java.Net.MalformedURLException";
		private const string JAVA_SSL_HANDSHAKE_EXCEPTION = "Javax.Net.Ssl.SSLHandshakeException";
		private const string JAVA_SSL_EXCEPTION = "Javax.Net.Ssl.SSLException";
		private const string JAVA_SSL_KEY_EXCEPTION = "Javax.Net.Ssl.SSLKeyException";
		private const string JAVA_SSL_PEER_UNVERIFIED_EXCEPTION = "Javax.Net.Ssl.SSLPeerUnverifiedException";
		private const string JAVA_SSL_PROTOCOL_EXCEPTION = "Javax.Net.Ssl.SSLProtocolException";

        // Exceptions thrown by Xamarin bindings for iOS in particular
        private const string IOS_NS_ERROR_EXCEPTION = "Foundation.NSErrorException";

        #endregion

        #region Exception codes and messages

        #region Exception codes

        // Code goes between '<div id="exceptionCode">' and '</div>' in the response the content
        private static readonly Regex ResponseErrorCodeRegex = new Regex(
            "<div id=\"exceptionCode\">(?'exceptionCode'[\\w|\\n]+)<\\/div>", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

        #endregion

        #region Error message

        // Error message goes between '<div id="message">' and '</div>' in the response the content
        private static readonly Regex ResponseErrorMessageRegex = new Regex(
            "<div id=\"message\">(?'errorMessage'.*)<\\/div>", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

        #endregion

        #region Validation error

        // Validation error pattern is 'prefix VALIDATION_ERROR[ext]: validation error'
        private static readonly Regex ErrorMessageValidationErrorRegex = new Regex(
            @"(?:VALIDATION_ERROR\[.*?\]:\s*)\s*(?'validationError'.*)", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

        #endregion

        #endregion

		#region Wrap/unwrap helper methods

		public static System.Exception WrapException(System.Exception exception)
		{
            // Cancellation is tested first because a Java socket or IO exception with the message
            // "Socket closed" would also pass IsJavaNoConnectionException and be reported as a
            // lost connection.
            if (IsRequestCanceledException(exception))
            {
                return new RequestCanceledException(exception);
            }
		    if (IsInvalidServerDataException(exception))
            {
                return new InvalidServerDataException(exception);
            }
		    // Proxy authentication must come before the no-connection test, since
		    // IsNoConnectionException accepts every WebException, including one carrying a 407
		    // response.
		    if (IsProxyAuthenticationRequiredException(exception))
		    {
		        return new ProxyAuthenticationFailedException(exception);
		    }
		    if (IsNoConnectionException(exception))
            {
                return new NoConnectionException(exception);
            }
		    // The SSL test never overlaps the no-connection test above: the plain SSL exception
		    // name lands in exactly one of them, depending on its message.
		    if (IsSslConnectionException(exception))
		    {
		        return new SslConnectionException(exception);
		    }
            if (IsFileNotDownloadedException(exception))
            {
                return new NotFoundException("Couldn't find the file which should have been downloaded", exception);
            }

            // Anything not matched keeps the original exception inside UnknownBackendException.
            return new UnknownBackendException(exception);
		}

	    /// <summary>
	    /// The checks use `is` and run in order, so the first matching type wins, subclasses
	    /// included. A NotFoundException made by WrapException from a FileNotFoundException also
	    /// comes back as NotFound. Types not listed yield null, meaning no status code is known.
	    /// </summary>
	    public static HttpStatusCode? UnwrapException(BackendException backendException)
	    {
	        if (backendException is BadRequestException)
	        {
	            return HttpStatusCode.BadRequest;
	        }
	        if (backendException is ForbiddenException)
	        {
	            return HttpStatusCode.Forbidden;
	        }
	        if (backendException is IncorrectETagException)
	        {
	            return HttpStatusCode.PreconditionFailed;
	        }
	        if (backendException is InternalServerErrorException)
	        {
	            return HttpStatusCode.InternalServerError;
	        }
	        if (backendException is NotFoundException)
	        {
	            return HttpStatusCode.NotFound;
	        }
	        if (backendException is UnauthenticatedException)
	        {
	            return HttpStatusCode.Unauthorized;
	        }
	        if (backendException is ProxyAuthenticationFailedException)
	        {
	            return HttpStatusCode.ProxyAuthenticationRequired;
	        }
	        if (backendException is NotModifiedException)
	        {
	            return HttpStatusCode.NotModified;
	        }
	        return null;
	    }

        private static bool IsSslConnectionException(System.Exception exception)
        {
            var exceptionName = exception.GetType().FullName;
            // `&&` binds tighter than `||`, so the message test applies only to the plain SSL
            // exception name. An SSLException whose message mentions a timeout, a reset or an
            // abort is rejected here and accepted by IsJavaNoConnectionException, which tests the
            // opposite condition.
            return exceptionName.Equals(JAVA_SSL_HANDSHAKE_EXCEPTION)
                  || exceptionName.Equals(JAVA_SSL_EXCEPTION) &&
                        !(exception.Message.Contains("timed out") || exception.Message.Contains("reset by peer") ||
                          exception.Message.Contains("connection abort"))
                  || exceptionName.Equals(JAVA_SSL_KEY_EXCEPTION)
                  || exceptionName.Equals(JAVA_SSL_PEER_UNVERIFIED_EXCEPTION)
                  || exceptionName.Equals(JAVA_SSL_PROTOCOL_EXCEPTION);
        }

	    private static bool IsProxyAuthenticationRequiredException(System.Exception exception)
	    {
	        // Yields true only for a WebException carrying an HttpWebResponse with status 407. Any
	        // other exception, a missing response or a non-HTTP response gives false through the
	        // null-conditional and the pattern match.
	        return (exception as WebException)?.Response is HttpWebResponse response 
	               && response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired;
	    }

        private static bool IsNoConnectionException(System.Exception exception)
		{
		    // Every HttpRequestException or WebException counts here regardless of cause, which is
		    // why the more specific checks run before this one in WrapException.
		    return exception is HttpRequestException // .NET
		        || exception is WebException // iOS
		        || IsJavaNoConnectionException(exception) // Android
		        || IsIosNsErrorException(exception); // iOS
		}

        private static bool IsIosNsErrorException(System.Exception exception)
		{
		    if (!(exception is AggregateException))
		    {
		        return false;
		    }

		    // Only the direct inner exception is compared by type name; deeper nesting is not
		    // unwrapped.
		    return exception.InnerException.GetType().FullName.Equals(IOS_NS_ERROR_EXCEPTION);
		}

		private static bool IsJavaNoConnectionException(System.Exception exception)
		{
			string exceptionName = exception.GetType().FullName;

			return exceptionName.Equals(JAVA_UNKNOWNHOST_EXCEPTION)
                   || exceptionName.Equals(JAVA_NO_ROUTE_TO_HOST_EXCEPTION)
                   || exceptionName.Equals(JAVA_CONNECT_EXCEPTION)
                   || exceptionName.Equals(JAVA_SOCKET_EXCEPTION)
                   || exceptionName.Equals(JAVA_IO_EXCEPTION)
                   || exceptionName.Equals(JAVA_SSL_EXCEPTION) &&
                        (exception.Message.Contains("timed out") || exception.Message.Contains("reset by peer") ||
                         exception.Message.Contains("connection abort"));
		}

	    private static bool IsInvalidServerDataException(System.Exception exception)
	    {
	        return exception is FormatException // .NET
	               || IsJavaInvalidServerDataException(exception); // Android
	    }

        private static bool IsJavaInvalidServerDataException(System.Exception exception)
        {
            string exceptionName = exception.GetType().FullName;

            return exceptionName.Equals(JAVA_URI_SYNTAX_EXCEPTION) || exceptionName.Equals(JAVA_MALFORMED_URL_EXCEPTION);
        }

	    private static bool IsRequestCanceledException(System.Exception exception)
	    {
            // Any OperationCanceledException qualifies, TaskCanceledException included, as it
            // derives from it.
            return exception is TaskCanceledException
                   || exception is OperationCanceledException // .NET
                   || IsJavaRequestCanceledException(exception); // Android
	    }

	    private static bool IsJavaRequestCanceledException(System.Exception exception)
	    {
	        var exceptionName = exception.GetType().FullName;

	        // This is an exact match ignoring case: "Socket closed" or "SOCKET CLOSED" qualify,
	        // while "Socket closed by peer" does not.
	        var isSocketClosedException = exception.Message.Equals("Socket closed", StringComparison.OrdinalIgnoreCase);

	        return (exceptionName.Equals(JAVA_SOCKET_EXCEPTION) || exceptionName.Equals(JAVA_IO_EXCEPTION))
	               && isSocketClosedException;
	    }

	    private static bool IsFileNotDownloadedException(System.Exception exception)
	    {
	        return exception is FileNotFoundException;
	    }

		#endregion

		#region Create HTTP exceptions

		/// <summary>
		/// Only 500 awaits the body and only 401 inspects headers; every other code is decided by
		/// status alone. Codes without a case, such as 409, become UnknownBackendException carrying
		/// the status.
		/// </summary>
		public static async Task<System.Exception> CreateNotSuccessException(HttpResponseMessage response)
		{
			switch (response.StatusCode)
			{
				case HttpStatusCode.NotModified:
					return new NotModifiedException();

				case HttpStatusCode.BadRequest:
					return new BadRequestException();
				case HttpStatusCode.RequestEntityTooLarge:
					return new RequestEntityTooLargeException();

				case HttpStatusCode.Unauthorized:
					return GetExceptionForUnauthorizedStatusCode(response);

				case HttpStatusCode.Forbidden:
					return new ForbiddenException();

				case HttpStatusCode.NotFound:
					return new NotFoundException();

				case HttpStatusCode.PreconditionFailed: // ETag config changed => client needs to be updated
					return new IncorrectETagException();

				case HttpStatusCode.UnsupportedMediaType:
					return new UnsupportedMediaTypeException();

                // 501, 502, 503 and 504 share InternalServerErrorException without reading the
                // content, so they never get an exception code or display message.
                case HttpStatusCode.NotImplemented:
			    case HttpStatusCode.BadGateway:
			    case HttpStatusCode.ServiceUnavailable:
			    case HttpStatusCode.GatewayTimeout:
                    return new InternalServerErrorException();
				case HttpStatusCode.InternalServerError:
					return await HandleInternalServerError(response);

				default:
					return new UnknownBackendException(response.StatusCode);
			}
		}

		private static async Task<BackendException> HandleInternalServerError(HttpResponseMessage response)
		{
			// Extract possible error message, error code or validation error from the html body

			var htmlBody = await response.Content.ReadAsStringAsync();

			// The exception code takes precedence: when the body has an exceptionCode div, the
			// message div is not examined. The code group accepts word characters, '|' and line
			// breaks, and Trim strips surrounding whitespace, so a code followed by a newline
			// before the closing tag still yields a clean value.
			var exceptionCodeMatch = ResponseErrorCodeRegex.Match(htmlBody);
			if (exceptionCodeMatch.Success)
			{
				var exceptionCode = exceptionCodeMatch.Groups["exceptionCode"].Value.Trim();
				return new InternalServerErrorException("Call failed with exception code " + exceptionCode)
				           {ExceptionCode = exceptionCode};
			}

			// Without RegexOptions.Singleline the dot stops at line breaks, so the message and its
			// closing tag must sit on one line. Greedy matching runs to the last closing div on
			// that line. When there is no message div, the result is a bare
			// InternalServerErrorException.
			var errorMessageMatch = ResponseErrorMessageRegex.Match(htmlBody);
			if (!errorMessageMatch.Success)
			{
				return new InternalServerErrorException();
			}

			string error = errorMessageMatch.Groups["errorMessage"].Value.Trim();

			// For example, the error "Save failed VALIDATION_ERROR[name]: Name is required" keeps
			// the full text as the message and sets ErrorMessageToDisplay to "Name is required".
			// Without the marker, only the trimmed message is kept.
			var validationErrorMatch = ErrorMessageValidationErrorRegex.Match(error);
			if (validationErrorMatch.Success)
			{
				return new InternalServerErrorException(error)
				           {ErrorMessageToDisplay = validationErrorMatch.Groups["validationError"].Value.Trim()};
			}

			return new InternalServerErrorException(error);
		}

		private static System.Exception GetExceptionForUnauthorizedStatusCode(HttpResponseMessage response)
		{
			// Reason strings are compared exactly and case-sensitively. A missing header yields
			// the empty string and so the default UnauthenticatedException.
			switch (GetFailureReasonFromHttpResponse(response))
			{
				case "invalid-licence":
					return new NoMobileAppsLicenseException();

				case "too-many-login-attempts":
					return new TooManyFailedLoginAttemptsException();

				default:
					return new UnauthenticatedException();
			}
		}

		private static string GetFailureReasonFromHttpResponse(HttpResponseMessage response)
		{
			if (response?.Headers == null)
			{
				return String.Empty;
			}

			// When the header is absent, TryGetValues returns false and leaves values null, which
			// the coalescing below turns into the empty string. With several values, only the
			// first is used.
			response.Headers.TryGetValues("X-Auth-Failure-Reason", out IEnumerable<string> values);

			return values?.FirstOrDefault() ?? String.Empty;
		}

		#endregion
	}
}
