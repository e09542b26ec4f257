/*
 * Exception for a self-signed certificate found not valid, with only the usual constructors.
 */
using System;

namespace ModernHttpClient
{
    /// <summary>
    /// It holds no URI, so any detail must travel in the message or inner exception.
    /// </summary>
    public class SSLSelfSignedCertificateNotValidException : Exception
    {
        public SSLSelfSignedCertificateNotValidException()
        {
        }

        public SSLSelfSignedCertificateNotValidException(string message) : base(message)
        {
        }

        public SSLSelfSignedCertificateNotValidException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
