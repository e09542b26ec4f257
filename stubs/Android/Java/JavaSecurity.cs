// Stand-in for the Android host API: java.security.cert and javax.net.ssl types that the trust manager binding names.
using System;
using Android.Runtime;

namespace Java.Security.Cert
{
    [Register("java/security/cert/Certificate", DoNotGenerateAcw = true)]
    public abstract partial class Certificate : Java.Lang.Object
    {
        protected Certificate(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }

    [Register("java/security/cert/X509Certificate", DoNotGenerateAcw = true)]
    public abstract partial class X509Certificate : Certificate
    {
        protected X509Certificate(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }

    [Register("java/security/cert/CertificateException", DoNotGenerateAcw = true)]
    public class CertificateException : Java.Lang.Exception
    {
        public CertificateException(string message)
            : base(message)
        {
        }

        public CertificateException(Java.Lang.Throwable cause)
            : base(cause?.ToString(), cause)
        {
        }

        public CertificateException(string message, Java.Lang.Throwable cause)
            : base(message, cause)
        {
        }

        public CertificateException(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}

namespace Javax.Net.Ssl
{
    [Register("javax/net/ssl/TrustManager", "", "Javax.Net.Ssl.ITrustManagerInvoker")]
    public interface ITrustManager : IJavaObject
    {
    }

    [Register("javax/net/ssl/X509TrustManager", "", "Javax.Net.Ssl.IX509TrustManagerInvoker")]
    public interface IX509TrustManager : ITrustManager
    {
        void CheckClientTrusted(Java.Security.Cert.X509Certificate[] chain, string authType);

        void CheckServerTrusted(Java.Security.Cert.X509Certificate[] chain, string authType);

        Java.Security.Cert.X509Certificate[] GetAcceptedIssuers();
    }
}
