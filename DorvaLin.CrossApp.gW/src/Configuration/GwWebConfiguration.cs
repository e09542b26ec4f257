/*
 * Builds the web base URI from the session's notification settings each time BaseUri is read, so
 * changed settings take effect without a new instance.
 */
using System;
using DorvaLin.Core.Base.Configuration;
using DorvaLin.Core.Base.Session;

namespace DorvaLin.CrossApp.gW.Configuration
{
    public class GwWebConfiguration : IWebConfiguration
    {
        private readonly ISession _session;

        public Uri BaseUri => GetBaseUri();

        public GwWebConfiguration(ISession session)
        {
            _session = session;
        }

        private Uri GetBaseUri()
        {
            // The null-conditional chain gives null if any step is missing. Trim strips
            // surrounding whitespace before the checks.
            var sdUrl = _session.Settings?.Notification?.SmartDesignUrl?.Trim();
            
            if (string.IsNullOrEmpty(sdUrl))
            {
                return null;
            }
            
            if (!sdUrl.EndsWith("/", StringComparison.OrdinalIgnoreCase))
            {
                sdUrl += "/";
            }

            // A relative or malformed value gives null instead of an exception.
            if (!Uri.TryCreate(sdUrl, UriKind.Absolute, out Uri baseUri))
            {
                return null;
            }

            return baseUri;
        }
    }
}
