/*
 * Reports OAuth as available and derives endpoints from the session: the discovery URI joins
 * RestUri with a fixed path, while the REST API path is constant and ignores its argument.
 */
using System;
using DorvaLin.CrossApp.Core.Configuration;
using DorvaLin.CrossApp.Core.Session.Endpoint;

namespace DorvaLin.CrossApp.TortaVel.Configuration
{
    internal sealed class TortaVelOAuthConfiguration : IOAuthConfiguration
    {
        private const string CONFIGURATION_PATH = "/identity/.well-known/oauth-authorization-server";
        private const string API_PATH = "/identity/api/";

        public bool Available => true;

        public string ClientId => "YOUR_OAUTH_CLIENT_ID";

        public Uri GetConfigurationUri(ISessionEndpoint sessionEndpoint)
        {
            // CONFIGURATION_PATH starts with "/", so Uri(base, relative) drops any path already in
            // RestUri and keeps only its scheme, host and port.
            return new Uri(sessionEndpoint.RestUri, CONFIGURATION_PATH);
        }

        public string GetRestApiPath(ISessionEndpoint sessionEndpoint)
        {
            return API_PATH;
        }
    }
}
