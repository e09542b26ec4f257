/*
 * Works out OAuth discovery and REST API locations from a session endpoint's RestUri. Subclasses
 * supply only ClientId.
 */
using System;
using DorvaLin.CrossApp.Core.Configuration;
using DorvaLin.CrossApp.Core.Session.Endpoint;

namespace DorvaLin.CrossApp.gW.Configuration
{
    public abstract class GwOAuthConfigurationBase : IOAuthConfiguration
    {
        private const string CONFIGURATION_PATH = "identity/.well-known/oauth-authorization-server";
        private const string API_PATH = "identity/api/";
        public abstract string ClientId { get; }

        public bool Available => true;

        public Uri GetConfigurationUri(ISessionEndpoint sessionEndpoint)
        {
            return new Uri(sessionEndpoint.RestUri, CONFIGURATION_PATH);
        }

        public string GetRestApiPath(ISessionEndpoint sessionEndpoint)
        {
            // Plain string concatenation of a path, with no host: "/app/" plus API_PATH gives
            // "/app/identity/api/".
            return sessionEndpoint.RestUri.AbsolutePath + API_PATH;
        }
    }
}
