/*
 * Holds HTTP header names as compile-time string constants, so callers share one spelling instead
 * of repeating literals. Because they are const, each value is copied into every calling assembly
 * when it compiles, so changing one requires rebuilding those callers. Most entries are standard
 * HTTP headers; the last three are application-specific names.
 */
using System;

namespace LorleRix.Backend.Http
{
    public static class HttpHeaderNames
    {
        public const string Accept = "Accept";
        public const string AccessControlAllowOrigin = "Access-Control-Allow-Origin";
        public const string AcceptEncoding = "Accept-Encoding";
        public const string AcceptLanguage = "Accept-Language";
        public const string Authorization = "Authorization";
        public const string CacheControl = "Cache-Control";
        public const string Connection = "Connection";
        public const string ContentEncoding = "Content-Encoding";
        public const string ContentLength = "Content-Length";
        public const string ContentType = "Content-Type";
        public const string Cookie = "Cookie";
        public const string ETag = "ETag";
        public const string Expires = "Expires";
        public const string Host = "Host";
        public const string IfMatch = "If-Match";
        public const string IfNoneMatch = "If-None-Match";
        public const string Location = "Location";
        public const string Origin = "Origin";
        public const string Pragma = "Pragma";
        /// <summary>
        /// The member is spelled Referrer, but the value keeps the single-r spelling that the HTTP
        /// standard uses for this header.
        /// </summary>
        public const string Referrer = "Referer";
        public const string SetCookie = "Set-Cookie";
        public const string TransferEncoding = "Transfer-Encoding";
        public const string UserAgent = "User-Agent";
        public const string WwwAuthenticate = "WWW-Authenticate";
        public const string ZaldetorAuthFailureReason = "X-Auth-Failure-Reason";
        /// <summary>
        /// Unlike its neighbours, this name has no X- prefix and is all upper case. HTTP header
        /// names compare case-insensitively, but an exact string comparison against this constant
        /// would not.
        /// </summary>
        public const string ZaldetorFileExtension = "ZALDETOR-FILE-EXTENSION";
        public const string ZaldetorProductKey = "X-ZALDETOR-PRODUCT-KEY";
    }
}
