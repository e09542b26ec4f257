/*
 * Holds a session's server endpoint and converts it to and from stored string parameters. On load
 * the REST address is required, the original address is optional, and the custom server trust is
 * rebuilt only when an ignored-issues entry exists. Serialize writes the thumbprint and issues
 * only when a trust is set, so an endpoint without trust reloads without trust.
 */
using System;
using System.Linq;
using LorleRix.Backend.Http.ServerCertificates;

namespace DorvaLin.CrossApp.Core.Session.Endpoint
{
    /// <summary>
    /// A resolved server endpoint: the address as entered, the REST address it resolved to and the
    /// server trust the user accepted for it, if any.
    /// </summary>
    internal class SessionEndpoint : ISessionEndpoint
    {
        private const string PARAMETER_ORIGINALADDRESS = "originalAddress";
        private const string PARAMETER_RESTURI = "restUri";
        private const string PARAMETER_TRUSTEDTHUMBPRINT = "trustedThumbprint";
        private const string PARAMETER_IGNOREDISSUES = "ignoredIssues";

        public string OriginalAddress { get; }

        public Uri RestUri { get; }

        public ServerTrustConfiguration? CustomServerTrust { get; }

        public SessionEndpoint(string originalAddress, Uri restUri, ServerTrustConfiguration? customServerTrust)
        {
            OriginalAddress = originalAddress;
            RestUri = restUri;
            CustomServerTrust = customServerTrust;
        }

        public SessionEndpoint(SerializedSessionParameters serializedParameters)
        {
            // A missing or empty restUri throws ArgumentException, and a malformed one makes the
            // Uri constructor throw UriFormatException.
            if (!serializedParameters.TryGetValue(PARAMETER_RESTURI, out var restUri) || string.IsNullOrEmpty(restUri))
                throw new ArgumentException("Missing restUri in parameters.");
            RestUri = new Uri(restUri);

            serializedParameters.TryGetValue(PARAMETER_ORIGINALADDRESS, out var originalAddress);
            OriginalAddress = originalAddress;

            // The trust is stored only when one was accepted; its issues are kept as their names.
            if (serializedParameters.TryGetValue(PARAMETER_IGNOREDISSUES, out var ignoredIssues) && ignoredIssues != null)
            {
                serializedParameters.TryGetValue(PARAMETER_TRUSTEDTHUMBPRINT, out var trustedThumbprint);
                // Each comma-separated piece must match a ServerCertificateTrustIssue name
                // exactly, since Enum.Parse is case-sensitive here and throws on an unknown name.
                // Empty pieces, such as those from a trailing comma, are dropped.
                var issues = ignoredIssues.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(issue => (ServerCertificateTrustIssue)Enum.Parse(typeof(ServerCertificateTrustIssue), issue));
                CustomServerTrust = ServerTrustConfiguration.FromTrustedThumbprintAndIgnoredIssues(trustedThumbprint, issues);
            }
        }

        public SerializedSessionParameters Serialize()
        {
            var builder = new SerializedSessionParameters.Builder()
                .Set(PARAMETER_ORIGINALADDRESS, OriginalAddress)
                .Set(PARAMETER_RESTURI, RestUri.ToString());
            if (CustomServerTrust != null)
            {
                builder.Set(PARAMETER_TRUSTEDTHUMBPRINT, CustomServerTrust.TrustedThumbprint)
                       .Set(PARAMETER_IGNOREDISSUES, string.Join(",", CustomServerTrust.IgnoredIssues));
            }
            return builder.Build();
        }
    }
}
