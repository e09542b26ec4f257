/*
 * Holds the trust and authentication material a web client uses for outgoing requests. It keeps a
 * list of trusted server certificates, plus client certificates and credentials stored under
 * "host:port" keys that are compared case-insensitively. Each collection stays null until the
 * first Trust or Set call, so every lookup treats null as nothing configured and returns false. A
 * lookup with a port needs an exact key. A lookup without a port takes the first stored key for
 * that host, whatever its port.
 */
namespace DorvaLin.Core.Framework.Common.Web.Security
{
    using System.Collections.Generic;
    using System.Linq;
    using System;
    using DorvaLin.Core.Framework.Common.Cryptography;

    internal class WebClientSecurity : IWebClientSecurity
    {
        /// <summary>
        /// Shared instance that starts with nothing added, so its verify and lookup methods return
        /// false. Because it is one static object, anything added through its Trust or Set methods
        /// is seen by every user of Insecure.
        /// </summary>
        public static IWebClientSecurity Insecure { get; } = new WebClientSecurity();

        /// <summary>
        /// Null until the first TrustServerCertificate call. Entries are only appended, so the same
        /// certificate can appear more than once without changing any verification result.
        /// </summary>
        private List<ICrossCertificate> _trustedServerCertificates;
        /// <summary>
        /// Keys have the form "host:port", for example "api.local:8443", and are built by
        /// SetClientCertificate.
        /// </summary>
        private Dictionary<string, ICrossCertificateWithPrivateKey> _clientCertificates;
        private Dictionary<string, WebCredentials> _credentials;

        /// <summary>
        /// Scans the trusted list in insertion order and returns true at the first entry equal to
        /// the given certificate, using the certificate type's own Equals. A null certificate or an
        /// empty store gives false.
        /// </summary>
        public bool VerifyServerCertificate(ICrossCertificate certificate)
        {
            if (_trustedServerCertificates == null || certificate == null)
            {
                return false;
            }

            foreach (ICrossCertificate trustedCertificate in _trustedServerCertificates)
            {
                if (trustedCertificate.Equals(certificate))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same scan as the certificate overload, but each trusted certificate is compared against
        /// a hash. The match is therefore decided by how the certificate type's Equals treats a
        /// byte array.
        /// </summary>
        public bool VerifyServerCertificate(byte[] certificateHash)
        {
            if (_trustedServerCertificates == null || certificateHash == null)
            {
                return false;
            }

            foreach (ICrossCertificate trustedCertificate in _trustedServerCertificates)
            {
                if (trustedCertificate.Equals(certificateHash))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A null certificate is ignored rather than stored, so the list never holds null entries.
        /// </summary>
        public void TrustServerCertificate(ICrossCertificate serverCertificate)
        {
            if (serverCertificate == null)
            {
                return;
            }

            if (_trustedServerCertificates == null)
            {
                _trustedServerCertificates = new List<ICrossCertificate>();
            }

            _trustedServerCertificates.Add(serverCertificate);
        }

        /// <summary>
        /// Example: with "api.local:8443" stored, a call with host "API.local" and port 8443 hits
        /// the exact key, because the comparer ignores case. The same host with port 443 returns
        /// false. The same host with a null port finds the 8443 entry through the prefix search. A
        /// blank host or an empty store returns false with a null certificate.
        /// </summary>
        public bool TryGetClientCertificate(string host, int? port, out ICrossCertificateWithPrivateKey clientCertificate)
        {
            clientCertificate = null;
            if (_clientCertificates == null || string.IsNullOrWhiteSpace(host))
            {
                return false;
            }

            if (port.HasValue)
            {
                return _clientCertificates.TryGetValue($"{host}:{port}", out clientCertificate);
            }

            // The trailing colon keeps "api" from matching "apiserver:80". When one host has
            // several ports stored, the key that wins is the first one in the dictionary's
            // enumeration order.
            string hostMatchKey = _clientCertificates.Keys.FirstOrDefault(
                key => key.StartsWith($"{host}:", StringComparison.OrdinalIgnoreCase));
            if (string.IsNullOrEmpty(hostMatchKey))
            {
                return false;
            }

            return _clientCertificates.TryGetValue(hostMatchKey, out clientCertificate);
        }

        /// <summary>
        /// A null certificate or empty host is ignored. Calling again with the same host and port
        /// replaces the earlier certificate instead of adding a second one.
        /// </summary>
        public void SetClientCertificate(string host, int port, ICrossCertificateWithPrivateKey clientCertificate)
        {
            if (clientCertificate == null || string.IsNullOrEmpty(host))
            {
                return;
            }

            if (_clientCertificates == null)
            {
                // The case-insensitive comparer makes exact-key lookups ignore host case, matching
                // the prefix search in TryGetClientCertificate.
                _clientCertificates =
                    new Dictionary<string, ICrossCertificateWithPrivateKey>(StringComparer.OrdinalIgnoreCase);
            }

            _clientCertificates[$"{host}:{port}"] = clientCertificate;
        }

        /// <summary>
        /// Same lookup rules as TryGetClientCertificate, applied to the credentials store. On any
        /// miss, credentials is left null.
        /// </summary>
        public bool TryGetCredentials(string host, int? port, out WebCredentials credentials)
        {
            credentials = default(WebCredentials);
            if (_credentials == null || string.IsNullOrWhiteSpace(host))
            {
                return false;
            }

            if (port.HasValue)
            {
                return _credentials.TryGetValue($"{host}:{port}", out credentials);
            }

            string hostMatchKey = _credentials.Keys.FirstOrDefault(
                key => key.StartsWith($"{host}:", StringComparison.OrdinalIgnoreCase));
            if (string.IsNullOrEmpty(hostMatchKey))
            {
                return false;
            }

            return _credentials.TryGetValue(hostMatchKey, out credentials);
        }

        /// <summary>
        /// A null credentials object or empty host is ignored, and the same host and port
        /// overwrites the earlier entry.
        /// </summary>
        public void SetCredentials(string host, int port, WebCredentials credentials)
        {
            if (credentials == null || string.IsNullOrEmpty(host))
            {
                return;
            }

            if (_credentials == null)
            {
                _credentials =
                    new Dictionary<string, WebCredentials>(StringComparer.OrdinalIgnoreCase);
            }

            _credentials[$"{host}:{port}"] = credentials;
        }
    }
}
