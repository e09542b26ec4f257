using System;
using System.IO;
using System.Net;
using System.Net.Http;

using LorleRix.Backend.Http;
using LorleRix.Backend.Http.Exceptions;

namespace DorvaLin.CrossApp.Core.Backend.Http
{
	public class NativeHttpExceptionWrapper
	{
		/// <summary>
		/// Maps a failure from the native HTTP stack to the library's own HTTP exception types. The
		/// order of checks matters: an HttpRequestException is passed through unchanged only after
		/// the more specific cases are tried, and anything unrecognised is wrapped.
		/// </summary>
		public static Exception Wrap(Uri uri, Exception exception)
		{
			// Conversion happens when there is a backend communication problem of the native HTTP framework
			// that we don't want to expose within the rest of our code.

			// Determine if we can convert the native exception to one of our own HTTP exceptions.
			if (exception is FormatException)
			{
				// E.g. URL parameter contains invalid characters.
				return new HttpRequestException($@"URL ""{uri.AbsoluteUri}"" is malformed.", exception);
			}
			
			if (exception is WebException webException)
			{
				// WebException covers the case of internet not working, or at least the proxy to get through to the
				// endpoint that's being called.

				switch (webException.Status)
				{
					// Connect and name-resolution failures become connection exceptions, timeouts
					// become timeout exceptions, and every other WebException status counts as
					// having no connection.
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

			// A missing download is reported as an HTTP 404 so callers handle it the same way as a
			// server-side not-found.
			if (exception is FileNotFoundException)
			{
				return new HttpRequestStatusException(uri, "Couldn't find the file which should have been downloaded", HttpStatusCode.NotFound, exception);
			}

			if (exception is HttpRequestException)
			{
				return exception;
			}

			return new HttpRequestException($@"Failed executing HTTP request to ""{uri}"".", exception);
		}
	}
}
