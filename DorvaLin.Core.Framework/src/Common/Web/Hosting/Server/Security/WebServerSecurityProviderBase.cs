/*
 * Gives concrete security providers a shared base that builds their security settings once, on
 * first access of Current. If building throws, the error is logged and a TLS-off setting is used
 * instead. Subclasses supply CreateSecurityParams and the stream-securing step. While building,
 * they can call GetKeyPairAsync, which reuses a key pair kept in secure storage or creates and
 * stores a new one, and CreateCredentials, which turns raw bytes into text credentials.
 * WebServerSecurity binds the chosen settings to a delegate, so each client stream is secured by
 * the subclass with access to those settings.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Storage;
using DorvaLin.Core.Framework.Common.Cryptography;
using DorvaLin.Core.Framework.Common.Web.Security;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security
{
    public abstract class WebServerSecurityProviderBase : IWebServerSecurityProvider
    {
        /// <summary>
        /// Matches the abstract GetSecureClientStreamAsync signature, so a subclass can pass that
        /// method straight into WebServerSecurity.
        /// </summary>
        public delegate Task<Stream> GetSecureClientStreamDelegate(IWebServerSecurity security, Stream clientStream);

        /// <summary>
        /// Storage keys shared by GetKeyPairAsync: the two key entries are read and written
        /// together, and the two certificate entries are cleared whenever a new pair is stored.
        /// </summary>
        private const string KEY_PRIVATEKEY = "dorvalinWebServerPrivateKey";
        private const string KEY_PUBLICKEY = "dorvalinWebServerPublicKey";
        private const string KEY_SERVERCERT = "dorvalinWebServerCertServer";
        private const string KEY_CLIENTCERT = "dorvalinWebServerCertClient";

        private static readonly ILogger Logger = LogManager.Get<WebServerSecurityProviderBase>();

        private readonly ICrossKeyPairGenerator _crossKeyPairGenerator;
        private readonly ISecureStorage _secureStorage;
        private readonly Lazy<IWebServerSecurity> _securityLazy;

        public IWebServerSecurity Current => _securityLazy.Value;

        protected WebServerSecurityProviderBase(ICrossKeyPairGenerator crossKeyPairGenerator, ISecureStorage secureStorage)
        {
            _crossKeyPairGenerator = crossKeyPairGenerator;
            _secureStorage = secureStorage;
            // Lazy's default mode runs the factory once even under concurrent first access.
            // Because the fallback catches every exception, the cached value is always a security
            // object and never a stored exception.
            _securityLazy = new Lazy<IWebServerSecurity>(CreateSecurityParamsWithFallback);
        }

        protected abstract IWebServerSecurity CreateSecurityParams();
        protected abstract Task<Stream> GetSecureClientStreamAsync(IWebServerSecurity security, Stream clientStream);

        private IWebServerSecurity CreateSecurityParamsWithFallback()
        {
            try
            {
                return CreateSecurityParams();
            }
            catch (Exception ex)
            {
                Logger.Error("Failed creating web server security parameters.", ex);
                // Fallback settings report TLS off and carry no certificates, credentials or
                // stream delegate.
                return new WebServerSecurity(false, null, null, null, null);
            }
        }

        /// <summary>
        /// Reuses the stored pair only when both entries exist and both hold at least one byte. If
        /// either is missing or empty, it generates a fresh pair and overwrites both entries.
        /// </summary>
        protected async Task<ICrossKeyPair> GetKeyPairAsync()
        {
            if (await _secureStorage.ContainsKeyAsync(KEY_PRIVATEKEY).ConfigureAwait(false) &&
                await _secureStorage.ContainsKeyAsync(KEY_PUBLICKEY).ConfigureAwait(false))
            {
                var privateBytes = await _secureStorage.GetBytesAsync(KEY_PRIVATEKEY).ConfigureAwait(false);
                var publicBytes = await _secureStorage.GetBytesAsync(KEY_PUBLICKEY).ConfigureAwait(false);

                if (privateBytes != null &&
                    privateBytes.Length > 0 &&
                    publicBytes != null &&
                    publicBytes.Length > 0)
                {
                    return _crossKeyPairGenerator.Generate(privateBytes, publicBytes);
                }
            }

            // Reached on first run, or when either stored half is missing or empty.
            var keyPair = _crossKeyPairGenerator.Generate(2048);

            // Both halves are stored before the certificates are removed, so the next load finds a
            // matching private and public entry.
            await _secureStorage.StoreBytesAsync(KEY_PRIVATEKEY, keyPair.Private.AsBytes()).ConfigureAwait(false);
            await _secureStorage.StoreBytesAsync(KEY_PUBLICKEY, keyPair.Public.AsBytes()).ConfigureAwait(false);

            // Clean up certificates, since they may not match the key-pair
            await _secureStorage.DeleteAsync(KEY_SERVERCERT).ConfigureAwait(false);
            await _secureStorage.DeleteAsync(KEY_CLIENTCERT).ConfigureAwait(false);

            return keyPair;
        }

        /// <summary>
        /// Each byte array is Base64-encoded; for example, bytes {1, 2, 3} become "AQID". A null
        /// array makes Convert throw.
        /// </summary>
        protected WebCredentials CreateCredentials(byte[] usernameBytes, byte[] passwordBytes)
        {
            return new WebCredentials(
                Convert.ToBase64String(usernameBytes),
                Convert.ToBase64String(passwordBytes));
        }

        /// <summary>
        /// Immutable settings record whose stream handling is delegated back to the provider that
        /// built it.
        /// </summary>
        protected class WebServerSecurity : IWebServerSecurity
        {
            private readonly GetSecureClientStreamDelegate _getSecureClientStreamDelegate;

            public bool TlsEnabled { get; }

            public ICrossCertificateWithPrivateKey ServerCertificate { get; }

            public ICrossCertificateWithPrivateKey ClientCertificate { get; }

            public WebCredentials Credentials { get; }

            public WebServerSecurity(bool enabled, ICrossCertificateWithPrivateKey serverCertificate, ICrossCertificateWithPrivateKey clientCertificate, WebCredentials credentials, GetSecureClientStreamDelegate getSecureClientStreamDelegate)
            {
                TlsEnabled = enabled;
                ServerCertificate = serverCertificate;
                ClientCertificate = clientCertificate;
                Credentials = credentials;
                _getSecureClientStreamDelegate = getSecureClientStreamDelegate;
            }

            public Task<Stream> GetSecureClientStreamAsync(Stream clientStream)
            {
                // Passes this instance to the delegate so the provider's implementation can read
                // these certificates and the TLS flag.
                return _getSecureClientStreamDelegate(this, clientStream);
            }
        }
    }
}
