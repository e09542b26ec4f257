/*
 * Represents a session authenticated by an OAuth token type, access token and refresh token,
 * created either directly or from serialized session parameters. Both constructors build a
 * TokenAuthentication from the token type and access token for HTTP requests. Serialize writes the
 * same three keys that the second constructor reads, so a serialized session can be restored.
 * CreateReauthenticationData passes the refresh token on together with details of the owner.
 */
using System;
using DorvaLin.Core.Base.Session;
using LorleRix.Backend.Http.Authentication;

namespace DorvaLin.CrossApp.Core.Session.Authentication.OAuth
{
    internal class OAuthSessionAuthentication : ISessionAuthentication
    {
        /// <summary>
        /// These keys are shared by Serialize and the deserializing constructor; changing one would
        /// stop stored sessions from loading.
        /// </summary>
        private const string PARAMETER_TOKENTYPE = "tokenType";
        private const string PARAMETER_ACCESSTOKEN = "accessToken";
        private const string PARAMETER_REFRESHTOKEN = "refreshToken";

        private readonly string _tokenType;
        private readonly string _accessToken;
        private readonly string _refreshToken;

        public SessionAuthenticationType Type => SessionAuthenticationType.OAuth;
        public IHttpAuthentication HttpAuthentication { get; }

        public OAuthSessionAuthentication(string tokenType,
                                          string accessToken,
                                          string refreshToken)
        {
            _tokenType = tokenType;
            _accessToken = accessToken;
            _refreshToken = refreshToken;
            HttpAuthentication = new TokenAuthentication(tokenType, accessToken);
            _refreshToken = refreshToken;
        }

        public OAuthSessionAuthentication(SerializedSessionParameters serializedSession)
        {
            // The out arguments assign the fields directly. The keys are checked in the order
            // token type, access token, refresh token, and the first missing key throws.
            if (!serializedSession.TryGetValue(PARAMETER_TOKENTYPE, out _tokenType))
                throw new ArgumentException("Missing tokenType in parameters.");
            if (!serializedSession.TryGetValue(PARAMETER_ACCESSTOKEN, out _accessToken))
                throw new ArgumentException("Missing accessToken in parameters.");
            if (!serializedSession.TryGetValue(PARAMETER_REFRESHTOKEN, out _refreshToken))
                throw new ArgumentException("Missing refreshToken in parameters.");

            HttpAuthentication = new TokenAuthentication(_tokenType, _accessToken);
        }

        public ISessionReauthenticationData CreateReauthenticationData(ISessionOwner owner)
        {
            // The last argument is true only when a refresh token is present; for example, null or
            // "" gives false.
            return new OAuthSessionReauthenticationData(_refreshToken, owner.DatabaseName, owner.DisplayName, !String.IsNullOrEmpty(_refreshToken));
        }

        public SerializedSessionParameters Serialize()
        {
            return new SerializedSessionParameters.Builder()
                .Set(PARAMETER_TOKENTYPE, _tokenType)
                .Set(PARAMETER_ACCESSTOKEN, _accessToken)
                .Set(PARAMETER_REFRESHTOKEN, _refreshToken)
                .Build();
        }
    }
}
