// Stand-in for the Android host API: javax.net.ssl (SSL contexts, trust manager factories with the platform's trust
// manager, host name verifiers and sessions, HTTPS URL connections), java.net URLs and socket exceptions,
// java.security message digests and key stores, the java.security.cert exceptions of a failed path validation, and
// Xamarin.Android.Net's AndroidClientHandler. Trust is decided by the machine's certificate store (.NET's X509Chain),
// as the platform's trust manager decides it by the device's; connections are real TLS connections.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Android.Runtime;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Square.OkHttp")]

namespace Java.Security.Cert
{
    public abstract partial class Certificate
    {
        // The encoded (DER) form of the certificate.
        public virtual byte[] GetEncoded() => (this as HostX509Certificate)?.Certificate.RawData;
    }

    public abstract partial class X509Certificate
    {
        /// <summary>
        /// Both dates are null here for a certificate not read by the host, and GetEncoded is null
        /// for one too; the Java methods give a value for any certificate.
        /// </summary>
        public virtual Java.Util.Date NotAfter => (this as HostX509Certificate) is HostX509Certificate host
            ? new Java.Util.Date(new DateTimeOffset(host.Certificate.NotAfter).ToUnixTimeMilliseconds())
            : null;

        public virtual Java.Util.Date NotBefore => (this as HostX509Certificate) is HostX509Certificate host
            ? new Java.Util.Date(new DateTimeOffset(host.Certificate.NotBefore).ToUnixTimeMilliseconds())
            : null;
    }

    // An X.509 certificate read by the host (.NET's X509Certificate2).
    internal sealed class HostX509Certificate : X509Certificate
    {
        public HostX509Certificate(X509Certificate2 certificate)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            Certificate = certificate;
        }

        public X509Certificate2 Certificate { get; }

        internal static X509Certificate2 ToHost(X509Certificate certificate)
        {
            return (certificate as HostX509Certificate)?.Certificate
                ?? (certificate?.GetEncoded() is byte[] encoded ? new X509Certificate2(encoded) : null);
        }
    }

    [Register("java/security/cert/CertPathValidatorException", DoNotGenerateAcw = true)]
    public class CertPathValidatorException : Java.Security.GeneralSecurityException
    {
        public CertPathValidatorException(string message, Java.Lang.Throwable cause)
            : base(message, cause)
        {
        }
    }

    [Register("java/security/cert/CertificateExpiredException", DoNotGenerateAcw = true)]
    public class CertificateExpiredException : CertificateException
    {
        public CertificateExpiredException(string message)
            : base(message)
        {
        }
    }

    [Register("java/security/cert/CertificateNotYetValidException", DoNotGenerateAcw = true)]
    public class CertificateNotYetValidException : CertificateException
    {
        public CertificateNotYetValidException(string message)
            : base(message)
        {
        }
    }
}

namespace Java.Security
{
    public partial class GeneralSecurityException
    {
        public GeneralSecurityException(string message, Java.Lang.Throwable cause)
            : base(message, cause)
        {
        }
    }

    [Register("java/security/MessageDigest", DoNotGenerateAcw = true)]
    public sealed class MessageDigest : Java.Lang.Object
    {
        readonly HashAlgorithmName _algorithm;

        MessageDigest(HashAlgorithmName algorithm)
        {
            _algorithm = algorithm;
        }

        /// <summary>
        /// Names are matched ignoring case and hyphens; SHA-224, which the platform offers, throws
        /// NoSuchAlgorithmException here.
        /// </summary>
        public static MessageDigest GetInstance(string algorithm)
        {
            switch ((algorithm ?? string.Empty).ToUpperInvariant().Replace("-", ""))
            {
                case "SHA1": return new MessageDigest(HashAlgorithmName.SHA1);
                case "SHA256": return new MessageDigest(HashAlgorithmName.SHA256);
                case "SHA384": return new MessageDigest(HashAlgorithmName.SHA384);
                case "SHA512": return new MessageDigest(HashAlgorithmName.SHA512);
                case "MD5": return new MessageDigest(HashAlgorithmName.MD5);
                default: throw new NoSuchAlgorithmException(algorithm + " MessageDigest not available");
            }
        }

        public byte[] Digest(byte[] input)
        {
            using (var hash = IncrementalHash.CreateHash(_algorithm))
            {
                hash.AppendData(input);
                return hash.GetHashAndReset();
            }
        }
    }

    // A key store; a null one given to a trust manager factory means the platform's trusted certificates.
    [Register("java/security/KeyStore", DoNotGenerateAcw = true)]
    public class KeyStore : Java.Lang.Object
    {
        KeyStore()
        {
        }
    }
}

namespace Java.Net
{
    [Register("java/net/URL", DoNotGenerateAcw = true)]
    public sealed class URL : Java.Lang.Object
    {
        public URL(string spec)
        {
            if (!System.Uri.TryCreate(spec, UriKind.Absolute, out var uri))
            {
                throw new MalformedURLException("no protocol: " + spec);
            }
            // Only http and https are accepted; schemes the Java URL class also knows, such as
            // file or ftp, throw MalformedURLException here.
            if (uri.Scheme != "http" && uri.Scheme != "https")
            {
                throw new MalformedURLException("unknown protocol: " + uri.Scheme);
            }
            Uri = uri;
        }

        internal System.Uri Uri { get; }

        public URLConnection OpenConnection()
        {
            return Uri.Scheme == "https" ? new Javax.Net.Ssl.HttpsURLConnection(this) : new HttpURLConnection(this);
        }

        public override string ToString() => Uri.AbsoluteUri;
    }

    public abstract partial class URLConnection
    {
        protected URLConnection(URL url)
        {
            Url = url;
        }

        public URL Url { get; }

        public abstract void Connect();
    }

    // A plain HTTP connection: Connect opens the TCP connection to the URL's host.
    [Register("java/net/HttpURLConnection", DoNotGenerateAcw = true)]
    public class HttpURLConnection : URLConnection
    {
        TcpClient _client;

        internal HttpURLConnection(URL url)
            : base(url)
        {
        }

        internal TcpClient Client => _client;

        public override void Connect()
        {
            if (_client != null)
            {
                return;
            }
            var client = new TcpClient();
            try
            {
                client.Connect(Url.Uri.Host, Url.Uri.Port);
            }
            catch (System.Net.Sockets.SocketException e)
            {
                client.Dispose();
                throw SocketExceptions.FromHost(e, Url.Uri.Host);
            }
            _client = client;
            OnConnected(client);
        }

        internal virtual void OnConnected(TcpClient client)
        {
        }

        public virtual void Disconnect()
        {
            _client?.Dispose();
            _client = null;
        }
    }

    // java.net's socket exceptions for a host socket error.
    internal static class SocketExceptions
    {
        public static Java.IO.IOException FromHost(System.Net.Sockets.SocketException e, string host)
        {
            switch (e.SocketErrorCode)
            {
                case SocketError.HostNotFound:
                case SocketError.NoData:
                case SocketError.TryAgain:
                    return new UnknownHostException("Unable to resolve host \"" + host + "\": " + e.Message);
                case SocketError.HostUnreachable:
                case SocketError.NetworkUnreachable:
                    return new NoRouteToHostException(e.Message);
                case SocketError.ConnectionRefused:
                    return new ConnectException("Failed to connect to " + host + ": " + e.Message);
                case SocketError.TimedOut:
                    return new SocketTimeoutException(e.Message);
                default:
                    return new SocketException(e.Message);
            }
        }
    }

    [Register("java/net/MalformedURLException", DoNotGenerateAcw = true)]
    public class MalformedURLException : Java.IO.IOException
    {
        public MalformedURLException(string message)
            : base(message)
        {
        }
    }

    [Register("java/net/URISyntaxException", DoNotGenerateAcw = true)]
    public class URISyntaxException : Java.Lang.Exception
    {
        public URISyntaxException(string input, string reason)
            : base(reason + ": " + input)
        {
        }
    }

    [Register("java/net/SocketException", DoNotGenerateAcw = true)]
    public class SocketException : Java.IO.IOException
    {
        public SocketException(string message)
            : base(message)
        {
        }
    }

    [Register("java/net/ConnectException", DoNotGenerateAcw = true)]
    public class ConnectException : SocketException
    {
        public ConnectException(string message)
            : base(message)
        {
        }
    }

    [Register("java/net/NoRouteToHostException", DoNotGenerateAcw = true)]
    public class NoRouteToHostException : SocketException
    {
        public NoRouteToHostException(string message)
            : base(message)
        {
        }
    }

    [Register("java/net/UnknownHostException", DoNotGenerateAcw = true)]
    public class UnknownHostException : Java.IO.IOException
    {
        public UnknownHostException(string message)
            : base(message)
        {
        }
    }

    [Register("java/net/ProtocolException", DoNotGenerateAcw = true)]
    public class ProtocolException : Java.IO.IOException
    {
        public ProtocolException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Derives straight from IOException here; in Java it derives from InterruptedIOException, so a
    /// catch of that type does not see it.
    /// </summary>
    [Register("java/net/SocketTimeoutException", DoNotGenerateAcw = true)]
    public class SocketTimeoutException : Java.IO.IOException
    {
        public SocketTimeoutException(string message)
            : base(message)
        {
        }
    }
}

namespace Javax.Net.Ssl
{
    [Register("javax/net/ssl/KeyManager", "", "Javax.Net.Ssl.IKeyManagerInvoker")]
    public interface IKeyManager : IJavaObject
    {
    }

    [Register("javax/net/ssl/HostnameVerifier", "", "Javax.Net.Ssl.IHostnameVerifierInvoker")]
    public interface IHostnameVerifier : IJavaObject
    {
        bool Verify(string hostname, ISSLSession session);
    }

    [Register("javax/net/ssl/SSLSession", "", "Javax.Net.Ssl.ISSLSessionInvoker")]
    public interface ISSLSession : IJavaObject
    {
        Java.Security.Cert.Certificate[] GetPeerCertificates();
    }

    // The session of a finished handshake: the certificates the server sent, its own first.
    internal sealed class HostSslSession : Java.Lang.Object, ISSLSession
    {
        readonly Java.Security.Cert.X509Certificate[] _peerCertificates;

        public HostSslSession(Java.Security.Cert.X509Certificate[] peerCertificates)
        {
            _peerCertificates = peerCertificates;
        }

        public Java.Security.Cert.Certificate[] GetPeerCertificates()
        {
            if (_peerCertificates == null || _peerCertificates.Length == 0)
            {
                throw new SSLPeerUnverifiedException("No peer certificate");
            }
            return _peerCertificates.Cast<Java.Security.Cert.Certificate>().ToArray();
        }
    }

    [Register("javax/net/ssl/SSLException", DoNotGenerateAcw = true)]
    public class SSLException : Java.IO.IOException
    {
        public SSLException(string message)
            : base(message)
        {
        }

        public SSLException(string message, Java.Lang.Throwable cause)
            : base(message, cause)
        {
        }
    }

    [Register("javax/net/ssl/SSLHandshakeException", DoNotGenerateAcw = true)]
    public class SSLHandshakeException : SSLException
    {
        public SSLHandshakeException(string message)
            : base(message)
        {
        }

        internal SSLHandshakeException(string message, Java.Lang.Throwable cause)
            : base(message, cause)
        {
        }
    }

    [Register("javax/net/ssl/SSLPeerUnverifiedException", DoNotGenerateAcw = true)]
    public class SSLPeerUnverifiedException : SSLException
    {
        public SSLPeerUnverifiedException(string message)
            : base(message)
        {
        }
    }

    [Register("javax/net/ssl/SSLContext", DoNotGenerateAcw = true)]
    public class SSLContext : Java.Lang.Object
    {
        SSLSocketFactory _socketFactory;

        SSLContext()
        {
        }

        public static SSLContext GetInstance(string protocol)
        {
            // Any name beginning with TLS or SSL is accepted, including versions the platform does
            // not offer, and the handshake is not held to the named protocol.
            if (protocol == null || !(protocol.StartsWith("TLS", StringComparison.OrdinalIgnoreCase) || protocol.StartsWith("SSL", StringComparison.OrdinalIgnoreCase) || protocol == "Default"))
            {
                throw new Java.Security.NoSuchAlgorithmException(protocol + " SSLContext not available");
            }
            return new SSLContext();
        }

        // No trust managers means the platform's.
        public void Init(IKeyManager[] km, ITrustManager[] tm, Java.Security.SecureRandom random)
        {
            // Key managers and the random source are ignored, so no client certificate is offered;
            // trust managers that are not X.509 ones are dropped, and if none remain the
            // platform's is used.
            _socketFactory = new SSLSocketFactory(tm?.OfType<IX509TrustManager>().ToArray());
        }

        public SSLSocketFactory SocketFactory
        {
            get
            {
                if (_socketFactory == null)
                {
                    throw new Java.Lang.IllegalStateException("SSLContext is not initialized");
                }
                return _socketFactory;
            }
        }
    }

    // The socket factory of an SSL context: servers are trusted by the context's X.509 trust managers.
    [Register("javax/net/ssl/SSLSocketFactory", DoNotGenerateAcw = true)]
    public class SSLSocketFactory : Java.Lang.Object
    {
        static SSLSocketFactory _default;

        readonly IX509TrustManager[] _trustManagers;

        internal SSLSocketFactory(IX509TrustManager[] trustManagers)
        {
            _trustManagers = trustManagers != null && trustManagers.Length > 0
                ? trustManagers
                : new IX509TrustManager[] { new PlatformX509TrustManager() };
        }

        public static SSLSocketFactory Default => _default ?? (_default = new SSLSocketFactory(null));

        // The server's chain as the Java side sees it, its own certificate first.
        internal static Java.Security.Cert.X509Certificate[] ToJavaChain(X509Certificate leaf, X509Chain chain)
        {
            var certificates = new List<Java.Security.Cert.X509Certificate>();
            if (leaf != null)
            {
                certificates.Add(new Java.Security.Cert.HostX509Certificate(new X509Certificate2(leaf)));
            }
            // After the leaf come the certificates of the chain .NET built, which can include a
            // root from the local store and leave out extra certificates the server sent, where
            // Java hands over the chain as sent.
            if (chain != null)
            {
                foreach (var element in chain.ChainElements.Cast<X509ChainElement>().Skip(1))
                {
                    certificates.Add(new Java.Security.Cert.HostX509Certificate(new X509Certificate2(element.Certificate)));
                }
            }
            return certificates.ToArray();
        }

        // The trust managers' check of a server chain; throws the first one's CertificateException.
        internal void CheckServerTrusted(Java.Security.Cert.X509Certificate[] chain)
        {
            // The authType is taken from the leaf's key: the EC public key OID gives ECDHE_ECDSA,
            // any other or unreadable key ECDHE_RSA; the platform takes it from the negotiated
            // cipher suite instead.
            var authType = Java.Security.Cert.HostX509Certificate.ToHost(chain.FirstOrDefault())?.GetKeyAlgorithm() == "1.2.840.10045.2.1" ? "ECDHE_ECDSA" : "ECDHE_RSA";
            // Every trust manager is asked in turn, whereas Java's SSLContext.init uses only the
            // first X509TrustManager in the array.
            foreach (var trustManager in _trustManagers)
            {
                trustManager.CheckServerTrusted(chain, authType);
            }
        }

        // The check a TLS handshake runs on the server's certificate: the trust managers first, then the host name.
        internal bool ValidateServer(string host, IHostnameVerifier hostnameVerifier, X509Certificate leaf, X509Chain chain, out Java.Security.Cert.X509Certificate[] javaChain, out SSLException failure)
        {
            javaChain = ToJavaChain(leaf, chain);
            failure = null;
            if (javaChain.Length == 0)
            {
                failure = new SSLPeerUnverifiedException("No peer certificate");
                return false;
            }
            try
            {
                CheckServerTrusted(javaChain);
            }
            catch (Java.Lang.Exception e)
            {
                failure = new SSLHandshakeException("java.security.cert.CertificateException: " + e.Message, e);
                return false;
            }
            var verifier = hostnameVerifier ?? HttpsURLConnection.DefaultHostnameVerifier;
            if (!verifier.Verify(host, new HostSslSession(javaChain)))
            {
                failure = new SSLPeerUnverifiedException("Hostname " + host + " not verified");
                return false;
            }
            return true;
        }
    }

    // The platform's trust manager: a chain is trusted when the machine's certificate store builds it to a trusted root
    // and every certificate is within its validity dates; a failure is a CertificateException with the path
    // validation's cause, as the platform throws it.
    internal sealed class PlatformX509TrustManager : Java.Lang.Object, IX509TrustManager
    {
        public PlatformX509TrustManager()
        {
            // A Java object of its own, so that it can be handed to Java-side classes (SafeX509TrustManager) as their base.
            SetHandle(JavaSide.ToHandle(this), JniHandleOwnership.DoNotTransfer);
        }

        public void CheckClientTrusted(Java.Security.Cert.X509Certificate[] chain, string authType)
        {
            Check(chain, X509KeyUsageFlags.None, "1.3.6.1.5.5.7.3.2");
        }

        /// <summary>
        /// authType is ignored here; the platform's trust manager throws IllegalArgumentException
        /// for a null or empty authType.
        /// </summary>
        public void CheckServerTrusted(Java.Security.Cert.X509Certificate[] chain, string authType)
        {
            Check(chain, X509KeyUsageFlags.None, "1.3.6.1.5.5.7.3.1");
        }

        public Java.Security.Cert.X509Certificate[] GetAcceptedIssuers()
        {
            // The accepted issuers are the current user's Root store, not the device's CA
            // certificates; with OpenExistingOnly a store that does not exist throws.
            using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                return store.Certificates.Cast<X509Certificate2>()
                    .Select(c => (Java.Security.Cert.X509Certificate)new Java.Security.Cert.HostX509Certificate(c)).ToArray();
            }
        }

        static void Check(Java.Security.Cert.X509Certificate[] chain, X509KeyUsageFlags usage, string enhancedKeyUsage)
        {
            if (chain == null || chain.Length == 0)
            {
                throw new Java.Lang.IllegalArgumentException("null or zero-length certificate chain");
            }
            var certificates = chain.Select(Java.Security.Cert.HostX509Certificate.ToHost).ToArray();
            var now = DateTime.Now;
            foreach (var certificate in certificates)
            {
                if (now > certificate.NotAfter)
                {
                    throw new Java.Security.Cert.CertificateException("Chain validation failed",
                        new Java.Security.Cert.CertPathValidatorException("timestamp check failed",
                            new Java.Security.Cert.CertificateExpiredException("Certificate expired at " + certificate.NotAfter.ToUniversalTime().ToString("R"))));
                }
                if (now < certificate.NotBefore)
                {
                    throw new Java.Security.Cert.CertificateException("Chain validation failed",
                        new Java.Security.Cert.CertPathValidatorException("timestamp check failed",
                            new Java.Security.Cert.CertificateNotYetValidException("Certificate not valid until " + certificate.NotBefore.ToUniversalTime().ToString("R"))));
                }
            }
            using (var x509Chain = new X509Chain())
            {
                x509Chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                x509Chain.ChainPolicy.ApplicationPolicy.Add(new Oid(enhancedKeyUsage));
                x509Chain.ChainPolicy.ExtraStore.AddRange(certificates.Skip(1).ToArray());
                if (!x509Chain.Build(certificates[0]))
                {
                    var status = string.Join(", ", x509Chain.ChainStatus.Select(s => s.StatusInformation.Trim()).Where(s => s.Length > 0));
                    throw new Java.Security.Cert.CertificateException("java.security.cert.CertPathValidatorException: Trust anchor for certification path not found.",
                        new Java.Security.Cert.CertPathValidatorException("Trust anchor for certification path not found." + (status.Length > 0 ? " (" + status + ")" : ""), null));
                }
            }
        }
    }

    [Register("javax/net/ssl/TrustManagerFactory", DoNotGenerateAcw = true)]
    public class TrustManagerFactory : Java.Lang.Object
    {
        ITrustManager[] _trustManagers;

        TrustManagerFactory()
        {
        }

        public static string DefaultAlgorithm => "PKIX";

        public static TrustManagerFactory GetInstance(string algorithm)
        {
            if (!string.Equals(algorithm, "PKIX", StringComparison.OrdinalIgnoreCase) && !string.Equals(algorithm, "X509", StringComparison.OrdinalIgnoreCase))
            {
                throw new Java.Security.NoSuchAlgorithmException(algorithm + " TrustManagerFactory not available");
            }
            return new TrustManagerFactory();
        }

        // A null key store: the platform's trusted certificates.
        public void Init(Java.Security.KeyStore ks)
        {
            // The key store is ignored: a non-null one, which in Java makes the trust managers
            // trust only its certificates, still gives the platform's trust manager here.
            _trustManagers = new ITrustManager[] { new PlatformX509TrustManager() };
        }

        public ITrustManager[] GetTrustManagers()
        {
            if (_trustManagers == null)
            {
                throw new Java.Lang.IllegalStateException("TrustManagerFactory is not initialized");
            }
            return _trustManagers;
        }
    }

    // The platform's host name check: the server certificate names the host (subject alternative names or common name).
    internal sealed class PlatformHostnameVerifier : Java.Lang.Object, IHostnameVerifier
    {
        public bool Verify(string hostname, ISSLSession session)
        {
            Java.Security.Cert.Certificate[] certificates;
            try
            {
                certificates = session.GetPeerCertificates();
            }
            catch (SSLPeerUnverifiedException)
            {
                return false;
            }
            var leaf = Java.Security.Cert.HostX509Certificate.ToHost(certificates.FirstOrDefault() as Java.Security.Cert.X509Certificate);
            return leaf != null && leaf.MatchesHostname(hostname, allowWildcards: true, allowCommonName: true);
        }
    }

    // An HTTPS connection: Connect makes the TLS handshake, the server trusted by the socket factory's trust managers and
    // its name checked by the host name verifier.
    [Register("javax/net/ssl/HttpsURLConnection", DoNotGenerateAcw = true)]
    public class HttpsURLConnection : Java.Net.HttpURLConnection
    {
        static IHostnameVerifier _defaultHostnameVerifier = new PlatformHostnameVerifier();

        SslStream _stream;
        Java.Security.Cert.X509Certificate[] _serverCertificates;

        internal HttpsURLConnection(Java.Net.URL url)
            : base(url)
        {
        }

        public static IHostnameVerifier DefaultHostnameVerifier
        {
            get => _defaultHostnameVerifier;
            set => _defaultHostnameVerifier = value ?? throw new Java.Lang.IllegalArgumentException("no default HostnameVerifier specified");
        }

        /// <summary>
        /// Both setters accept null here, while Java's setSSLSocketFactory and setHostnameVerifier
        /// throw IllegalArgumentException for it; a null verifier then falls back to the default in
        /// ValidateServer.
        /// </summary>
        public SSLSocketFactory SSLSocketFactory { get; set; } = SSLSocketFactory.Default;

        public IHostnameVerifier HostnameVerifier { get; set; } = _defaultHostnameVerifier;

        internal override void OnConnected(TcpClient client)
        {
            SSLException failure = null;
            Java.Security.Cert.X509Certificate[] javaChain = null;
            var stream = new SslStream(client.GetStream(), false, (sender, certificate, chain, errors) =>
                SSLSocketFactory.ValidateServer(Url.Uri.Host, HostnameVerifier, certificate, chain, out javaChain, out failure));
            try
            {
                stream.AuthenticateAsClient(Url.Uri.Host);
            }
            catch (Exception e) when (e is System.Security.Authentication.AuthenticationException || e is IOException)
            {
                stream.Dispose();
                Disconnect();
                throw failure ?? new SSLHandshakeException("Handshake failed: " + e.Message);
            }
            _stream = stream;
            _serverCertificates = javaChain;
        }

        // The certificates the server sent, its own first.
        public Java.Security.Cert.Certificate[] GetServerCertificates()
        {
            if (_serverCertificates == null)
            {
                throw new Java.Lang.IllegalStateException("connection not yet open");
            }
            return _serverCertificates.Cast<Java.Security.Cert.Certificate>().ToArray();
        }

        public override void Disconnect()
        {
            _stream?.Dispose();
            _stream = null;
            base.Disconnect();
        }
    }
}

namespace Android.Net.Http
{
    public partial class SslError
    {
        // The primary error is one of the errors the certificate has.
        public bool HasError(SslErrorType error) => error == PrimaryError;
    }

    public partial class SslCertificate
    {
        // The certificate's state, with its encoded X.509 form under "x509-certificate".
        public static Android.OS.Bundle SaveState(SslCertificate certificate)
        {
            if (certificate == null)
            {
                return null;
            }
            // Only the encoded certificate is stored; the platform's bundle also holds the
            // issued-to and issued-by names and the validity dates.
            var bundle = new Android.OS.Bundle();
            bundle.PutByteArray("x509-certificate", certificate.X509Certificate?.GetEncoded());
            return bundle;
        }
    }
}

namespace Xamarin.Android.Net
{
    // Mono.Android's HttpClientHandler over the platform's HTTP stack: here the host's.
    public class AndroidClientHandler : System.Net.Http.HttpClientHandler
    {
    }
}
