/*
 * Immutable holder for the authorization, token and revocation endpoints, stored exactly as given
 * with no null checks.
 */
using System;

namespace DorvaLin.CrossApp.Core.Session.Authentication.OAuth
{
    public class OAuthServerConfiguration
    {
        public Uri AuthorizationEndpoint { get; }
        public Uri TokenEndpoint { get; }
        public Uri RevocationEndpoint { get; }

        public OAuthServerConfiguration(Uri authorizationEndpoint, Uri tokenEndpoint, Uri revocationEndpoint)
        {
            AuthorizationEndpoint = authorizationEndpoint;
            TokenEndpoint = tokenEndpoint;
            RevocationEndpoint = revocationEndpoint;
        }
    }
}
