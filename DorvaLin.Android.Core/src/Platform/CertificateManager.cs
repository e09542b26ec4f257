/*
 * Manages trusted server certificates on Android for the shared certificate-handling base. It
 * converts between Java certificates and raw bytes, fetches the certificate a server currently
 * presents, and installs the trusted set into the HTTP stack. For SSL logins, FilterCertificates
 * looks for a stored PEM file named after host and port, downloads the live certificate and
 * compares the two byte for byte. On a mismatch the file is deleted and the user's certificates
 * are set up again. SetupHandlerForCustomVerification gives an OkHttp-backed NativeMessageHandler
 * a socket factory whose CustomTrustManager tries the platform CAs first and the trusted
 * certificates second.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Runtime;
using VelreRa.Http;
using VelreRa.Storage;
using Java.Net;
using Javax.Net.Ssl;
using ModernHttpClient;
using Square.OkHttp;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.DSL.ViewModel.Service.CertificateHandling;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.Backend.Interface.Http;

namespace DorvaLin.Android.Core.Platform
{
    /// <summary>
    /// Android implementation of CertificateManagerBase over Java certificates; the Object and Data
    /// of the base class's TrustedCertificates entries are read below.
    /// </summary>
    public class CertificateManager : CertificateManagerBase<Java.Security.Cert.Certificate>
    {
        public CertificateManager(IStorageProvider storageProvider, IDialogManager dialogManager)
            : base(storageProvider, dialogManager)
        {
        }

        protected override byte[] GetRawCertificateData(Java.Security.Cert.Certificate certificate)
        {
            // For X.509 this is the DER encoding, the same form that IsCertificateTrusted and the
            // change check compare.
            return certificate.GetEncoded();
        }

        protected override Java.Security.Cert.Certificate CreateCertificate(byte[] certificateData)
        {
            var certFactory = Java.Security.Cert.CertificateFactory.GetInstance("X.509");
            // The X.509 factory parses the bytes from an in-memory stream; malformed data makes
            // GenerateCertificate throw rather than return null.
            return certFactory.GenerateCertificate(new MemoryStream(certificateData));
        }

        protected override async Task<Java.Security.Cert.Certificate> DownloadCertificateAsync(Uri hostUri)
        {
            // This trust manager accepts any chain, so the handshake completes whatever
            // certificate the server presents; the context is used only by LoadCertificate to read
            // that certificate.
            var trustAllCerts = new ITrustManager[] {new NullX509TrustManager()};

            var sc = SSLContext.GetInstance("TLS");
            sc.Init(null, trustAllCerts, null);

            // The blocking HttpsURLConnection work runs on the thread pool; a null result means
            // the connection failed or no certificate was presented.
            return await Task.Run(() => LoadCertificate(sc, hostUri));
        }

        public override void SetupHandlerForCustomVerification(HttpClientHandler clientHandler)
        {
            // Only a NativeMessageHandler can take the custom trust settings; any other handler is
            // left unchanged.
            var nativeMessageHandler = clientHandler as NativeMessageHandler;
            if (nativeMessageHandler == null)
            {
                return;
            }

            // First swaps OkHttp's socket factory for one built from TrustedCertificates, then
            // adds the same entries' Data to the handler's own trusted list.
            ConfigureHttpClientToUseSsl(nativeMessageHandler);
            SetTrustedCertificates(nativeMessageHandler);
        }

        protected override async Task<IEnumerable<ICrossPlatformFile>> FilterCertificates(IEnumerable<ICrossPlatformFile> trustedCertificateFiles, ILoginData loginData)
        {
            if (!loginData.WebService.Ssl)
            {
                // Without SSL no certificate is needed, so every stored file is kept.
                return trustedCertificateFiles;
            }

            var trustedCertificateFileArray = trustedCertificateFiles.ToArray();

            // The name is the lower-cased host followed directly by the port, e.g. host
            // "Api.Example.com" and port 8443 give "api.example.com8443.pem"; the file-name match
            // is case-sensitive.
            var pemFile = loginData.WebService.Host.ToLowerInvariant() + loginData.WebService.Port + ".pem";
            var loginPemFile = trustedCertificateFileArray.Where(file => file.Name.Equals(pemFile));
            // A stored file whose certificate no longer matches the server is stale: the check has
            // already deleted it and re-initialized certificates, so an empty set is returned.
            if (loginPemFile.Any() && await CheckIfCertificateChangedOnServer(loginPemFile.FirstOrDefault(), loginData))
            {
                return Enumerable.Empty<ICrossPlatformFile>();
            }

            // With a matching, unchanged file all stored files are kept; with no file for this
            // host and port none are returned.
            return loginPemFile.Any() ? trustedCertificateFileArray : Enumerable.Empty<ICrossPlatformFile>();
        }

        private Java.Security.Cert.Certificate LoadCertificate(SSLContext sc, Uri hostUri)
        {
            var url = new URL(hostUri.AbsoluteUri);
            var httpsUrlConnection = (HttpsURLConnection)url.OpenConnection();
            httpsUrlConnection.SSLSocketFactory = sc.SocketFactory;
            // The trust-all socket factory and a verifier that accepts any host name let the
            // certificate be read even when it would fail normal checks.
            httpsUrlConnection.HostnameVerifier = new NullHostnameVerifier();
            try
            {
                httpsUrlConnection.Connect();
            }
            catch (Exception)
            {
                // Any connection error becomes null, which CheckIfCertificateChangedOnServer
                // treats as unchanged.
                return null;
            }
            var certificates = httpsUrlConnection.GetServerCertificates();
            // The peer's own certificate comes first in the array, followed by any CAs, so index 0
            // is the server certificate; an empty array yields null.
            var certificate = certificates.Length > 0 ? certificates[0] : null;
            httpsUrlConnection.Disconnect();
            return certificate;
        }

        private void SetTrustedCertificates(NativeMessageHandler messageHandler)
        {
            messageHandler.GetTrustedCertificates.AddRange(TrustedCertificates.Select(certificateEntry => certificateEntry.Data));
        }

        private async Task<bool> CheckIfCertificateChangedOnServer(ICrossPlatformFile pemFile, ILoginData loginData)
        {
            var serverUri = new Uri($"https://{loginData.WebService.Host}:{loginData.WebService.Port}");

            var localCertificate = await GetCertificateFromFile(pemFile);
            var online = await DownloadCertificateAsync(serverUri);

            if (localCertificate == null || online == null)
            {
                // If either side cannot be read, the certificate counts as unchanged and nothing
                // is deleted.
                return false;
            }

            // The full encoded bytes are compared, so a renewed certificate with the same subject
            // still counts as changed.
            var certificateChangedOnServer = !localCertificate.GetEncoded().SequenceEqual(online.GetEncoded());
            if (certificateChangedOnServer)
            {
                // The stale PEM is deleted before InitializeCertificatesForUserAsync runs for this
                // login.
                await pemFile.DeleteAsync();
                await InitializeCertificatesForUserAsync(loginData, false);
            }

            return certificateChangedOnServer;
        }

        private async Task<Java.Security.Cert.Certificate> GetCertificateFromFile(ICrossPlatformFile pemFile)
        {
            if (!await pemFile.ExistsAsync())
            {
                // A missing file yields null, which the caller treats as unchanged.
                return null;
            }

            var cf = Java.Security.Cert.CertificateFactory.GetInstance("X.509");
            // The stream is disposed after parsing; content that is not a valid certificate makes
            // GenerateCertificate throw.
            using (var stream = await pemFile.ReadStreamAsync())
            {
                return cf.GenerateCertificate(stream);
            }
        }

        public override bool IsCertificateTrusted(byte[] certificate)
        {
            var serverCertificate = CreateCertificate(certificate);
            // The candidate's encoding is compared byte for byte with each trusted certificate's
            // encoding; an empty trusted set gives false.
            return TrustedCertificates.Any(m => Java.Util.Arrays.Equals(m.Object.GetEncoded(), serverCertificate.GetEncoded()));
        }

        public override bool ShouldRestartAppOnSslErrorAfterLogin => false;

        private void ConfigureHttpClientToUseSsl(NativeMessageHandler messageHandler)
        {
            var okHttpClient = messageHandler.GetClientHandler as OkHttpClient;
            if (okHttpClient == null)
            {
                // The custom socket factory is only installed when the handler's underlying client
                // is an OkHttpClient.
                return;
            }

            var certificatesForKeyStore = TrustedCertificates.Select(certificateEntry => certificateEntry.Object).ToArray();
            // With no trusted certificates OkHttp keeps its existing socket factory.
            if (certificatesForKeyStore.Any())
            {
                var sslContext = CreateSslContextWithCustomKeyStore(certificatesForKeyStore);
                okHttpClient.SetSslSocketFactory(sslContext.SocketFactory);
            }
        }

        private SSLContext CreateSslContextWithCustomKeyStore(Java.Security.Cert.Certificate[] certificatesForKeyStore)
        {
            var keyStore = GetKeyStoreWithTrustedCertificates(certificatesForKeyStore);
            // The trust manager for this key store is wrapped in CustomTrustManager, which
            // consults the platform CAs before it.
            var trustManager = GetTrustManagerWithKeyStore(keyStore);
            var sslContext = SSLContext.GetInstance("TLS");
            sslContext.Init(null, new ITrustManager[] {trustManager}, null);
            return sslContext;
        }

        private Java.Security.KeyStore GetKeyStoreWithTrustedCertificates(Java.Security.Cert.Certificate[] certificatesForKeyStore)
        {
            var keyStore = Java.Security.KeyStore.GetInstance(Java.Security.KeyStore.DefaultType);
            // Load(null, null) initializes an empty key store; SetCertificateEntry throws on a
            // store that was never loaded.
            keyStore.Load(null, null);

            for (var i = 0; i < certificatesForKeyStore.Length; i++)
            {
                // Aliases are "ca0", "ca1" and so on by array position, so each certificate gets
                // its own entry.
                keyStore.SetCertificateEntry("ca" + i, certificatesForKeyStore[i]);
            }

            return keyStore;
        }

        private IX509TrustManager GetTrustManagerWithKeyStore(Java.Security.KeyStore keyStore)
        {
            var tmf = TrustManagerFactory.GetInstance(TrustManagerFactory.DefaultAlgorithm);
            tmf.Init(keyStore);
            return new CustomTrustManager(tmf.GetTrustManagers().FirstOrDefault().JavaCast<IX509TrustManager>());
        }

        protected override DateTime? GetExpirationDate(Java.Security.Cert.Certificate certificate)
        {
            var cert = certificate as Java.Security.Cert.X509Certificate;
            // Non-X.509 certificates yield null; NotAfter is the end of the validity period.
            if (!(certificate is Java.Security.Cert.X509Certificate)) return null;
            return cert.NotAfter.ToDateTime();
        }

        protected override string GetSubject(Java.Security.Cert.Certificate certificate)
        {
            var cert = certificate as Java.Security.Cert.X509Certificate;
            // Null when the certificate is not X.509 or has no subject name.
            return cert?.SubjectDN?.Name;
        }

        protected override IEnumerable<string> GetAlternativeNames(Java.Security.Cert.Certificate certificate)
        {
            var cert = certificate as Java.Security.Cert.X509Certificate;
            // Non-X.509 certificates yield null, while an X.509 certificate without alternative
            // names yields an empty sequence.
            if (!(certificate is Java.Security.Cert.X509Certificate)) return null;
            // Each alternative-name entry is a list with the name type at index 0 and the value at
            // index 1; only non-null values are kept, as strings.
            return cert.SubjectAlternativeNames?.Select(a => a[1]?.ToString()).Where(n => n != null) ?? Enumerable.Empty<string>();
        }

        private static readonly VelreRa.Logging.ILogger Logger = VelreRa.Logging.LogManager.Get<CertificateManager>();
    }

    /// <summary>
    /// Trust manager whose checks return without inspecting the chain, so every chain is accepted;
    /// DownloadCertificateAsync uses it to read a server's certificate.
    /// </summary>
    class NullX509TrustManager : Java.Lang.Object, IX509TrustManager
    {
        public void CheckClientTrusted(Java.Security.Cert.X509Certificate[] chain, string authType)
        {
        }

        public void CheckServerTrusted(Java.Security.Cert.X509Certificate[] chain, string authType)
        {
        }

        Java.Security.Cert.X509Certificate[] IX509TrustManager.GetAcceptedIssuers()
        {
            return null;
        }
    }

    /// <summary>
    /// Accepts a server chain if either the platform's default CA store or the supplied local store
    /// validates it, and records in ModernHttpExecutor.LastSslSelfSignedConnectionInvalid whether
    /// the last check failed.
    /// </summary>
    sealed class CustomTrustManager : Java.Lang.Object, IX509TrustManager
    {
        readonly IX509TrustManager _defaultTrustManager;
        readonly IX509TrustManager _localTrustManager;

        public CustomTrustManager(IX509TrustManager localTrustManager)
        {
            var tmf = TrustManagerFactory.GetInstance(TrustManagerFactory.DefaultAlgorithm);
            // A null key store makes the factory use the platform's default trusted CAs.
            tmf.Init((Java.Security.KeyStore)null);

            _defaultTrustManager = tmf.GetTrustManagers()[0].JavaCast<IX509TrustManager>();
            _localTrustManager = localTrustManager;
        }

        public void CheckClientTrusted(Java.Security.Cert.X509Certificate[] chain, string authType)
        {
        }

        public void CheckServerTrusted(Java.Security.Cert.X509Certificate[] chain, string authType)
        {
            try
            {
                // Chains valid under the platform CAs pass without consulting the local store.
                _defaultTrustManager.CheckServerTrusted(chain, authType);
                ModernHttpExecutor.LastSslSelfSignedConnectionInvalid = false;
            }
            catch (Java.Security.Cert.CertificateException)
            {
                try
                {
                    // The local store is tried only after a CertificateException from the default
                    // check; other exception types propagate unchanged.
                    _localTrustManager.CheckServerTrusted(chain, authType);
                    ModernHttpExecutor.LastSslSelfSignedConnectionInvalid = false;
                }
                catch (Java.Security.Cert.CertificateException e)
                {
                    Logger.Error("encountered error making a SSL connection with local certificate store", e);
                    // The static flag is set before rethrowing, so code reading it after the
                    // failed connection sees that the local certificates were rejected too.
                    ModernHttpExecutor.LastSslSelfSignedConnectionInvalid = true;
                    throw;
                }
            }
        }

        Java.Security.Cert.X509Certificate[] IX509TrustManager.GetAcceptedIssuers()
        {
            return null;
        }

        private static readonly VelreRa.Logging.ILogger Logger = VelreRa.Logging.LogManager.Get<CertificateManager>();
    }

    /// <summary>
    /// Host name verifier that returns true for any host; LoadCertificate uses it so a certificate
    /// can be fetched even when its names do not match the URL.
    /// </summary>
    class NullHostnameVerifier : Java.Lang.Object, IHostnameVerifier
    {
        public bool Verify(string hostname, ISSLSession session)
        {
            return true;
        }
    }
}
