/*
 * OAuth settings: an availability flag, a client id, and a configuration URI and REST API path
 * computed per session endpoint.
 */
using System;
using DorvaLin.CrossApp.Core.Session.Endpoint;

namespace DorvaLin.CrossApp.Core.Configuration
{
    public interface IOAuthConfiguration
    {
        bool Available { get; }
        string ClientId { get; }

        Uri GetConfigurationUri(ISessionEndpoint sessionEndpoint);

        string GetRestApiPath(ISessionEndpoint sessionEndpoint);
    }
}
