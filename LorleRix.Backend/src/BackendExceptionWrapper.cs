/*
 * Translates low-level HTTP exceptions into the backend's own exception family so callers handle
 * one set of types. Wrap dispatches on the exception type and returns the translated exception
 * instead of throwing it. Status failures go to WrapStatus, which maps HTTP status codes; 500
 * responses are passed to WrapInternalServerError, which scrapes the HTML error body.
 * Authentication failures are mapped by their reason string. The regexes and mapping list are
 * static, read-only and shared by all calls.
 */
using System;
using System.Text.RegularExpressions;
using System.Net.Http;
using System.Collections.Generic;
using System.Net;
using LorleRix.Backend.Http.Exceptions;
using LorleRix.Backend.Exceptions;

namespace LorleRix.Backend
{
    public class BackendExceptionWrapper
    {
        /// <summary>
        /// Captures the content of the exceptionCode div; the character class allows word
        /// characters, newlines and a literal pipe, so a code split across lines still matches and
        /// is trimmed later.
        /// </summary>
        private static readonly Regex ResponseErrorCodeRegex = new Regex("<div id=\"exceptionCode\">(?'exceptionCode'[\\w|\\n]+)<\\/div>", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

        /// <summary>
        /// Without Singleline the dot stops at a newline, and the greedy match runs to the last
        /// closing div on that same line, so only a one-line message is captured.
        /// </summary>
        private static readonly Regex ResponseErrorMessageRegex = new Regex("<div id=\"message\">(?'errorMessage'.*)<\\/div>", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

        /// <summary>
        /// The pattern is unanchored and the bracket part is lazy, so "VALIDATION_ERROR[name]: Name
        /// is required" yields "Name is required" wherever the prefix appears in the message.
        /// </summary>
        private static readonly Regex ErrorMessageValidationErrorRegex = new Regex("(?:VALIDATION_ERROR\\[.*?\\]:\\s*)\\s*(?'validationError'.*)", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

        /// <summary>
        /// Checked top to bottom with a prefix match, so the more specific IsUserValid entry must
        /// stay before the general connector prefix, or it would never be reached.
        /// </summary>
        private static readonly List<KeyValuePair<string, string>> MsTeamsErrorMapping = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("TCASTeamsConnector.IsUserValid failed", "MS_TEAMS_API_REQUEST_FAILED_USER_INVALID"),
            new KeyValuePair<string, string>("TCASTeamsConnector", "MS_TEAMS_API_REQUEST_FAILED_NO_VALID_PROVIDER"),
            new KeyValuePair<string, string>("OAuth2Provider not found:", "MS_TEAMS_API_REQUEST_FAILED_NO_VALID_PROVIDER"),
            new KeyValuePair<string, string>("TDataPluginMicrosoftTeams", "MS_TEAMS_API_REQUEST_FAILED")
        };

        /// <summary>
        /// Cases are tested in order and the first matching type wins; any unlisted exception
        /// becomes UnknownBackendException with the original as its inner exception.
        /// </summary>
        public static Exception Wrap(Exception exception)
        {
            switch (exception)
            {
                case HttpRequestAuthenticationException authenticationException:
                    return WrapAuthentication(authenticationException);

                case HttpRequestStatusException statusException:
                    return WrapStatus(statusException);

                case HttpRequestConnectionException _:
                case HttpRequestNoConnectionException _:
                    return new NoConnectionException(exception);

                case HttpRequestSecurityException _:
                case HttpRequestServerCertificateException _:
                    return new ConnectionSecurityException(exception);

                case HttpRequestTimeoutException _:
                    return new Exceptions.TimeoutException(exception);

                // An HttpRequestException that already wraps a BackendException returns that inner
                // exception unchanged, so an already-translated error is not wrapped a second
                // time.
                case HttpRequestException httpRequestException:
                    return httpRequestException.InnerException is BackendException backendException
                        ? backendException
                        : (Exception)new UnknownBackendException(exception);

                // This also catches TaskCanceledException, because it derives from
                // OperationCanceledException.
                case OperationCanceledException _:
                    return new RequestCanceledException(exception);

                default:
                    return new UnknownBackendException(exception);
            }
        }

        /// <summary>
        /// Only the proxy authentication case and the default keep the original exception; the
        /// other cases discard it. For example, a 429 falls through to the default and becomes
        /// BackendHttpException carrying 429.
        /// </summary>
        public static Exception WrapStatus(HttpRequestStatusException statusException)
        {
            switch (statusException.StatusCode)
            {
                case HttpStatusCode.NotModified:
                    return new NotModifiedException();

                case HttpStatusCode.BadRequest:
                    return new BadRequestException();

                case HttpStatusCode.RequestEntityTooLarge:
                    return new RequestEntityTooLargeException();

                case HttpStatusCode.Unauthorized:
                    return new UnauthenticatedException();

                case HttpStatusCode.Forbidden:
                    return new ForbiddenException();

                case HttpStatusCode.NotFound:
                    return new NotFoundException();

                case HttpStatusCode.Conflict:
                    return new ConflictException();

                // A 412 response means a conditional request's ETag no longer matched the server's
                // version.
                case HttpStatusCode.PreconditionFailed:
                    return new IncorrectETagException();

                case HttpStatusCode.UnsupportedMediaType:
                    return new UnsupportedMediaTypeException();

                case HttpStatusCode.ProxyAuthenticationRequired:
                    return new ProxyAuthenticationFailedException(statusException);

                case HttpStatusCode.NotImplemented:
                case HttpStatusCode.BadGateway:
                case HttpStatusCode.ServiceUnavailable:
                case HttpStatusCode.GatewayTimeout:
                    return new InternalServerErrorException(statusException.StatusCode);

                case HttpStatusCode.InternalServerError:
                    return WrapInternalServerError(statusException.ResponseBody);

                default:
                    return new BackendHttpException(statusException.StatusCode, statusException);
            }
        }

        /// <summary>
        /// Precedence runs from an exception code, to a validation message, to a Teams prefix
        /// mapping, to the plain message, to a bare exception. For example, a body containing an
        /// exceptionCode div with "DB_LOCKED" yields the message "Call failed with exception code
        /// DB_LOCKED", even if a message div is also present.
        /// </summary>
        private static BackendException WrapInternalServerError(string responseBody)
        {
            if (string.IsNullOrEmpty(responseBody))
            {
                return new InternalServerErrorException();
            }

            Match exceptionMatch = ResponseErrorCodeRegex.Match(responseBody);
            if (exceptionMatch.Success)
            {
                String exceptionCode = exceptionMatch.Groups["exceptionCode"].Value.Trim();

                return new InternalServerErrorException("Call failed with exception code " + exceptionCode)
                {
                    ExceptionCode = exceptionCode
                };
            }

            Match exceptionMessageMatch = ResponseErrorMessageRegex.Match(responseBody);

            // In case of error code 500 the response body may contain an error message. 
            if (exceptionMessageMatch.Success)
            {
                string errorMessage = exceptionMessageMatch.Groups["errorMessage"].Value.Trim();
                Match validationErrorInMessage = ErrorMessageValidationErrorRegex.Match(errorMessage);

                // When the message carries a validation error, only the text after the prefix is
                // offered for display, while the full message stays as the exception message.
                if (validationErrorInMessage.Success)
                {
                    return new InternalServerErrorException(errorMessage)
                    {
                        ErrorMessageToDisplay = validationErrorInMessage.Groups["validationError"].Value.Trim()
                    };
                }

                // Catch exceptions from MS Teams connector
                foreach (KeyValuePair<string, string> mapping in MsTeamsErrorMapping)
                {
                    // The match is ordinal and case-insensitive, so "tcasteamsconnector: timeout"
                    // maps to MS_TEAMS_API_REQUEST_FAILED_NO_VALID_PROVIDER.
                    if (errorMessage.StartsWith(mapping.Key, StringComparison.OrdinalIgnoreCase))
                    {
                        return new InternalServerErrorException(errorMessage)
                        {
                            ExceptionCode = mapping.Value
                        };
                    }
                }

                return new InternalServerErrorException(errorMessage);
            }

            return new InternalServerErrorException();
        }

        /// <summary>
        /// The string switch is exact and case-sensitive; any other reason, including null, falls
        /// to UnauthenticatedException.
        /// </summary>
        private static Exception WrapAuthentication(HttpRequestAuthenticationException authenticationException)
        {
            switch (authenticationException.Reason)
            {
                case "invalid-licence":
                    return new MissingLicenseException();

                case "too-many-login-attempts":
                    return new TooManyFailedLoginAttemptsException();

                default:
                    return new UnauthenticatedException();
            }
        }
    }
}
