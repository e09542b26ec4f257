/*
 * Exception that can carry the address whose SSL connection was not trusted, plus the usual
 * message and inner-exception constructors.
 */
using System;

namespace ModernHttpClient
{
    public class SSLNotTrustedException : Exception
    {
        /// <summary>
        /// Set only by the Uri constructor and left null by the others.
        /// </summary>
        public Uri NotTrustedUri { get; private set; }

        public SSLNotTrustedException(Uri uri)
        {
            NotTrustedUri = uri;
        }

        public SSLNotTrustedException()
        {
        }

        public SSLNotTrustedException(string message) : base(message)
        {
        }

        public SSLNotTrustedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
