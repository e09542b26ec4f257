/*
 * In-memory store of trusted server certificates, client certificates and credentials. A
 * certificate is verified by walking the list for a trusted one whose Equals accepts the given
 * certificate or hash. Client certificates and credentials are keyed by host:port, ignoring case.
 * They are always set with a port, and looked up either by the exact key or, when no port is
 * given, by the first key for that host. Each collection is created on its first set, and until
 * then lookups on it return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Common.Cryptography;

namespace DorvaLin.Core.Framework.Common.Web.Security {
    internal class WebSecurity : IWebSecurity {
        /// <summary>
        /// All three stores start empty, and IWebSecurity has no setters, so through this interface
        /// every verification and lookup on this instance returns false.
        /// </summary>
        public static IWebSecurity Insecure { get; } = new WebSecurity();

        private List<ICrossCertificate> _trustedServerCertificates;
        private Dictionary<string, ICrossCertificateWithPrivateKey> _clientCertificates;
        private Dictionary<string, WebCredentials> _credentials;

        public bool VerifyServerCertificate(ICrossCertificate certificate) {
            if (_trustedServerCertificates == null || certificate == null) {
                return false;
            }

            foreach (var trustedServerCertificate in _trustedServerCertificates) {
                if (trustedServerCertificate.Equals(certificate)) {
                    return true;
                }
            }

            return false;
        }

        public bool VerifyServerCertificate(byte[] certificateHash) {
            if (_trustedServerCertificates == null || certificateHash == null) {
                return false;
            }

            foreach (var trustedServerCertificate in _trustedServerCertificates) {
                if (trustedServerCertificate.Equals(certificateHash)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Appends without checking for duplicates; a null certificate is ignored.
        /// </summary>
        public void TrustServerCertificate(ICrossCertificate serverCertificate) {
            if (serverCertificate == null) {
                return;
            }

            if (_trustedServerCertificates == null) {
                _trustedServerCertificates = new System.Collections.Generic.List<ICrossCertificate>();
            }

            _trustedServerCertificates.Add(serverCertificate);
        }

        public bool TryGetClientCertificate(string host, int? port, out ICrossCertificateWithPrivateKey clientCertificate) {
            clientCertificate = null;

            if (_clientCertificates == null || string.IsNullOrWhiteSpace(host)) {
                return false;
            }

            // With a port the key must match exactly, ignoring case, so host SRV with port 443
            // finds an entry set for srv and 443.
            if (port != null) {
                return _clientCertificates.TryGetValue($"{host}:{port}", out clientCertificate);
            }

            // Without a port, the first key that starts with host: is used. If several ports are
            // stored for one host, which entry is found depends on Dictionary enumeration order,
            // which is not defined.
            string key = _clientCertificates.Keys.FirstOrDefault(key_ => key_.StartsWith(host + ":",
                StringComparison.OrdinalIgnoreCase));

            return !string.IsNullOrEmpty(key) && _clientCertificates.TryGetValue(key, out clientCertificate);
        }

        public void SetClientCertificate(string host, int port, ICrossCertificateWithPrivateKey clientCertificate) {
            if (clientCertificate == null || string.IsNullOrEmpty(host)) {
                return;
            }

            if (_clientCertificates == null) {
                _clientCertificates =
                    new Dictionary<string, ICrossCertificateWithPrivateKey>(System.StringComparer.OrdinalIgnoreCase);
            }

            // Replaces any certificate stored earlier for the same host and port.
            _clientCertificates[$"{host}:{port}"] = clientCertificate;
        }

        public bool TryGetCredentials(string host, int? port, out WebCredentials credentials) {
            credentials = null;

            if (_credentials == null || string.IsNullOrWhiteSpace(host)) {
                return false;
            }

            if (port != null) {
                return _credentials.TryGetValue($"{host}:{port}", out credentials);
            }

            // Uses the same lookup without a port as for client certificates.
            string key = _credentials.Keys.FirstOrDefault(key_ => key_.StartsWith(host + ":",
                StringComparison.OrdinalIgnoreCase));

            return !string.IsNullOrEmpty(key) && _credentials.TryGetValue(key, out credentials);
        }

        public void SetCredentials(string host, int port, WebCredentials credentials) {
            if (credentials == null || string.IsNullOrEmpty(host)) {
                return;
            }

            if (_credentials == null) {
                _credentials = new Dictionary<string, WebCredentials>(System.StringComparer.OrdinalIgnoreCase);
            }

            // Replaces any credentials stored earlier for the same host and port.
            _credentials[$"{host}:{port}"] = credentials;
        }
    }
}
