/*
 * Signs a session in with OAuth, keeps it signed in and signs it out against the authorization
 * server whose endpoints are held in the injected OAuthServerConfiguration. AuthenticateAsync runs
 * the browser flow: it makes a random verifier and its SHA-256 challenge, gets an authorization
 * code through the web authenticator, checks the returned state, and trades the code plus verifier
 * at the token endpoint for tokens. ReauthenticateAsync first trades the stored refresh token;
 * when the server rejects it, or there is none, a modal page reruns AuthenticateAsync. RevokeAsync
 * posts the refresh token to the revocation endpoint and only logs failures. The static
 * GetAuthServerConfigurationAsync reads the server's endpoint document and yields the
 * OAuthServerConfiguration the constructor takes, or null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Backend.Http;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.CrossApp.Core.Backend.Http.Client;
using DorvaLin.CrossApp.Core.Configuration;
using DorvaLin.CrossApp.Core.Pages.Controls;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Http;
using LorleRix.DomainEntity;
using VelreRa.Logging;
using IO = System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DorvaLin.CrossApp.Core.Session.Authentication.OAuth
{
    internal class OAuthSessionAuthenticator : ISessionAuthenticator
    {
        /// <summary>
        /// Parameter names shared by the authorization query and by every token and revocation
        /// form.
        /// </summary>
        private const string CLIENT_ID = "client_id";
        private const string GRANT_TYPE = "grant_type";

        /// <summary>
        /// One logger for all instances; the static configuration methods use it as well.
        /// </summary>
        private static readonly ILogger Logger = LogManager.Get<OAuthSessionAuthenticator>();

        private readonly IAppSpecificStrings _appSpecificStrings;
        private readonly IOAuthConfiguration _oAuthConfiguration;
        private readonly IOAuthWebAuthenticator _oAuthWebAuthenticator;
        private readonly INativeHttpClientHandlerFactory _nativeHttpClientHandlerFactory;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ICrossAppControlFactory _crossAppControlFactory;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly IWindowManager _windowManager;
        /// <summary>
        /// Supplies the authorization, token and revocation endpoints used by every request here.
        /// </summary>
        private readonly OAuthServerConfiguration _authServerConfiguration;
        /// <summary>
        /// Used for the server host shown on the reauthentication page and for the
        /// CustomServerTrust copied onto every token and revocation request.
        /// </summary>
        private readonly ISessionEndpoint _sessionEndpoint;

        public SessionAuthenticationType AuthenticationType => SessionAuthenticationType.OAuth;

        public OAuthSessionAuthenticator(IAppSpecificStrings appSpecificStrings,
                                         IOAuthConfiguration oAuthConfiguration,
                                         IOAuthWebAuthenticator oAuthWebAuthenticator,
                                         INativeHttpClientHandlerFactory nativeHttpClientHandlerFactory,
                                         IHttpClientFactory httpClientFactory,
                                         ICrossAppControlFactory crossAppControlFactory,
                                         ICrossControlFactory crossControlFactory,
                                         IWindowManager windowManager,
                                         ISessionEndpoint sessionEndpoint,
                                         OAuthServerConfiguration authServerConfiguration)
        {
            _appSpecificStrings = appSpecificStrings;
            _oAuthConfiguration = oAuthConfiguration;
            _oAuthWebAuthenticator = oAuthWebAuthenticator;
            _nativeHttpClientHandlerFactory = nativeHttpClientHandlerFactory;
            _httpClientFactory = httpClientFactory;
            _crossAppControlFactory = crossAppControlFactory;
            _crossControlFactory = crossControlFactory;
            _windowManager = windowManager;
            _sessionEndpoint = sessionEndpoint;
            _authServerConfiguration = authServerConfiguration;
        }

        /// <summary>
        /// Only OAuthSessionAuthenticationData is accepted; anything else, null included, fails at
        /// once with a SessionAuthenticationException that has no inner exception.
        /// </summary>
        public async Task<ISessionAuthentication> AuthenticateAsync(ISessionAuthenticationData authenticationData, CancellationToken cancellationToken = default)
        {
            var sessionAuthenticationData = authenticationData as OAuthSessionAuthenticationData;

            if (sessionAuthenticationData is null)
            {
                throw new SessionAuthenticationException();
            }

            // The verifier stays in this method and goes straight to the token request; only its
            // hash travels through the browser in the authorization URI.
            var codeVerifier = CreateCodeVerifier();
            var codeChallenge = CreateCodeChallenge(codeVerifier);

            try
            {
                var authorizationCode = await AuthorizeAsync(codeChallenge, sessionAuthenticationData, cancellationToken);
                var tokens = await GetTokensWithAuthorizationCodeAsync(authorizationCode, codeVerifier, cancellationToken);
                return CreateAuthentication(tokens);
            }
            catch (Exception exception) when (!(exception is OperationCanceledException))
            {
                Logger.Error("Authorization failed", exception);
                throw new SessionAuthenticationException(exception);
            }
        }

        /// <summary>
        /// Fills 256 / 8 = 32 bytes from the cryptographic generator; Base64UrlEncode turns them
        /// into a 43-character verifier.
        /// </summary>
        private string CreateCodeVerifier()
        {
            var data = new byte[256 / 8];

            using (var generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(data);
            }

            return Base64UrlEncode(data);
        }

        /// <summary>
        /// Hashes the ASCII bytes of the verifier; since the verifier is Base64Url text, ASCII
        /// encoding loses nothing. The 32-byte digest again encodes to 43 characters and matches
        /// the "S256" method named in the authorization URI.
        /// </summary>
        private string CreateCodeChallenge(string verifier)
        {
            byte[] data;

            using (var sha = SHA256.Create())
            {
                data = sha.ComputeHash(Encoding.ASCII.GetBytes(verifier));
            }

            return Base64UrlEncode(data);
        }

        /// <summary>
        /// Standard Base64 with the padding removed and the two URL-unsafe characters swapped, so
        /// the value can go into a query string or form field unescaped. For 32 bytes, Base64 gives
        /// 44 characters ending in one "=", and removing it leaves 43.
        /// </summary>
        private string Base64UrlEncode(byte[] data)
        {
            return Convert.ToBase64String(data)
                .Replace("=", "")
                .Replace("+", "-")
                .Replace("/", "_");
        }

        private async Task<string> AuthorizeAsync(string challenge, OAuthSessionAuthenticationData authenticationData, CancellationToken cancellationToken)
        {
            // A fresh value for each call, sent as the "state" parameter and expected back
            // unchanged.
            var sessionId = GUID.Generate().ToString();
            var authorizationUri = CreateAuthorizationUri(sessionId, challenge, authenticationData);
            // The result pairs the authorization code (Item1) with the state value the server
            // returned (Item2).
            var authenticationResult = await _oAuthWebAuthenticator.AuthenticateAsync(authorizationUri, cancellationToken);

            var code = authenticationResult.Item1;

            // A state that differs from the one just sent means the callback does not belong to
            // this request, so the code is rejected; AuthenticateAsync wraps this exception.
            if (authenticationResult.Item2 != sessionId)
            {
                throw new Exception("Invalid session id");
            }

            return code;
        }

        /// <summary>
        /// Builds the authorization request; the code challenge and state made by the caller go
        /// into the query here.
        /// </summary>
        private Uri CreateAuthorizationUri(string sessionId, string codeChallenge, OAuthSessionAuthenticationData authenticationData)
        {
            var queryParameters = new QueryParameterCollection();
            queryParameters.Add("response_type", "code");
            queryParameters.Add(CLIENT_ID, _oAuthConfiguration.ClientId);
            // The callback URI is built from the app's own protocol scheme and must match what the
            // server accepts for this client id.
            queryParameters.Add("redirect_uri", $"{_appSpecificStrings.ProtocolScheme}://oauth/callback");
            queryParameters.Add("scope", "api.full");
            queryParameters.Add("state", sessionId);
            queryParameters.Add("code_challenge", codeChallenge);
            queryParameters.Add("code_challenge_method", "S256");
            // The two-letter code of the current UI language, e.g. "de" under a German culture.
            queryParameters.Add("lang", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
            // A null tenant or username becomes an empty value, so both parameters are always
            // present in the query.
            queryParameters.Add("suggested_tenant", authenticationData.Tenant ?? string.Empty);
            queryParameters.Add("suggested_username", authenticationData.Username ?? string.Empty);
            queryParameters.Add("prompt", "login");
            queryParameters.Add("suppress-app-banner", string.Empty, true);

            // Setting Query replaces any query already on the configured authorization endpoint
            // with the assembled parameters.
            var uriBuilder = new UriBuilder(_authServerConfiguration.AuthorizationEndpoint)
            {
                Query = queryParameters.Assemble()
            };

            return uriBuilder.Uri;
        }

        /// <summary>
        /// Trades the one-time authorization code for tokens; the server checks the code_verifier
        /// against the challenge sent earlier, so both must come from the same AuthenticateAsync
        /// call.
        /// </summary>
        private async Task<TokenResponse> GetTokensWithAuthorizationCodeAsync(string authorizationCode, string codeVerifier, CancellationToken cancellationToken)
        {
            var message = new HttpRequestMessage(HttpMethod.Post, _authServerConfiguration.TokenEndpoint);
            message.Content = new FormUrlEncodedContent(new[]
            {
                    new KeyValuePair<string, string>(GRANT_TYPE, "authorization_code"),
                    new KeyValuePair<string, string>(CLIENT_ID, _oAuthConfiguration.ClientId),
                    new KeyValuePair<string, string>("code", authorizationCode),
                    new KeyValuePair<string, string>("code_verifier", codeVerifier)
                });
            return await ExecuteTokenRequestAsync(message, cancellationToken);
        }

        /// <summary>
        /// Tries a silent refresh first and falls back to interactive login only when the server
        /// rejects the refresh token.
        /// </summary>
        public async Task<SessionReauthenticationResult> ReauthenticateAsync(ISessionReauthenticationData reauthenticationData, CancellationToken cancellationToken = default)
        {
            var oAuthReauthenticationData = reauthenticationData as OAuthSessionReauthenticationData;

            if (oAuthReauthenticationData is null)
            {
                // Non-OAuth data is refused the same way AuthenticateAsync refuses it.
                throw new SessionAuthenticationException();
            }

            try
            {
                var tokens = await GetTokensWithRefreshTokenAsync(oAuthReauthenticationData.RefreshToken, cancellationToken);
                return SessionReauthenticationResult.Create(CreateAuthentication(tokens));
            }
            catch (UnauthenticatedException)
            {
                Logger.Info("Invalid refresh token, trying to authorize.");
                return await ReauthorizeAsync(oAuthReauthenticationData, cancellationToken);
            }
            catch (Exception exception) when (!(exception is SessionAuthenticationException || exception is OperationCanceledException))
            {
                Logger.Error("Refreshing access token failed", exception);
                throw new SessionAuthenticationException(exception);
            }
        }

        /// <summary>
        /// Shows a modal page that explains why login is needed and lets the user run the full
        /// browser flow again.
        /// </summary>
        private async Task<SessionReauthenticationResult> ReauthorizeAsync(OAuthSessionReauthenticationData oAuthReauthenticationData, CancellationToken cancellationToken)
        {
            // The page text depends on whether the session was invalidated remotely, then the
            // server host and, when known, the tenant and username are appended on separate lines.
            var messageBuilder = oAuthReauthenticationData.InvalidatedRemotely ? Strings.AuthenticationExpiredPageMessageText : Strings.AuthenticationFailedMessageText;
            messageBuilder += $"\n\n{Strings.ServerLabel}: {_sessionEndpoint.RestUri.Host}";

            if (!string.IsNullOrEmpty(oAuthReauthenticationData.Tenant))
            {
                messageBuilder += $"\n{_appSpecificStrings.DatabaseTenantLabel}: {oAuthReauthenticationData.Tenant}";
            }

            if (!string.IsNullOrEmpty(oAuthReauthenticationData.Username))
            {
                messageBuilder += $"\n{Strings.UsernameLabel}: {oAuthReauthenticationData.Username}";
            }

            // Tenant and username are passed on as suggestions for the login form, so the user may
            // still sign in as someone else.
            var authenticationData = new OAuthSessionAuthenticationData(oAuthReauthenticationData.Tenant, oAuthReauthenticationData.Username);
            var reauthenticationPage = new OAuthAuthenticationPage(_crossAppControlFactory, _crossControlFactory, Strings.AuthenticationExpiredPageTitle, messageBuilder, Strings.AuthenticationExpiredPageContinueButton)
                .WithAuthentication(async (authCancellationToken) => await AuthenticateAsync(authenticationData, authCancellationToken));

            // Both values are overwritten by the page result before use.
            var reauthenticationResult = OAuthAuthenticationPage.OAuthAuthenticationPageResult.Success;
            var authentication = default(ISessionAuthentication);

            // While the page is open, cancelling the token cancels the page's authentication;
            // disposing the registration afterwards stops later cancellation from reaching the
            // closed page.
            using (cancellationToken.Register(reauthenticationPage.CancelAuthentication))
            {
                (reauthenticationResult, authentication) = await _windowManager.ShowModalPageAsync(reauthenticationPage);
            }

            if (reauthenticationResult == OAuthAuthenticationPage.OAuthAuthenticationPageResult.Success)
            {
                // Reported as a potential user change because the new login need not be the same
                // account as before.
                return SessionReauthenticationResult.CreatePotentialUserChange(authentication);
            }
            else
            {
                // Any non-success page result, such as the user dismissing it, ends in logout
                // rather than an error.
                return SessionReauthenticationResult.CreateLogout();
            }
        }

        private async Task<TokenResponse> GetTokensWithRefreshTokenAsync(string refreshToken, CancellationToken cancellationToken)
        {
            // A missing refresh token skips the network call and goes straight to the interactive
            // path in ReauthenticateAsync.
            if (string.IsNullOrEmpty(refreshToken))
            {
                throw new UnauthenticatedException();
            }

            var message = new HttpRequestMessage(HttpMethod.Post, _authServerConfiguration.TokenEndpoint);
            message.Content = new FormUrlEncodedContent(new[]
            {
                    new KeyValuePair<string, string>(GRANT_TYPE, "refresh_token"),
                    new KeyValuePair<string, string>(CLIENT_ID, _oAuthConfiguration.ClientId),
                    new KeyValuePair<string, string>("refresh_token", refreshToken)
            });

            return await ExecuteTokenRequestAsync(message, cancellationToken);
        }

        /// <summary>
        /// Sends a token request to the token endpoint and turns the response into a TokenResponse
        /// or an exception.
        /// </summary>
        private async Task<TokenResponse> ExecuteTokenRequestAsync(HttpRequestMessage message, CancellationToken cancellationToken)
        {
            var nativeHandler = _nativeHttpClientHandlerFactory.Create();
            // Token requests use the same CustomServerTrust as the session endpoint.
            nativeHandler.CustomServerTrust = _sessionEndpoint.CustomServerTrust;

            using (var client = _httpClientFactory.Create(nativeHandler))
            using (var response = await client.SendAsync(message, cancellationToken))
            {
                // Both 400 and 401 are treated as a rejected grant, which ReauthenticateAsync
                // turns into interactive login; other non-success codes become a plain exception
                // that callers wrap.
                if (response.StatusCode == HttpStatusCode.BadRequest || response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new UnauthenticatedException();
                }
                else if (!response.IsSuccessStatusCode)
                {
                    throw new Exception($"Token request failed {response.StatusCode}: {response.ReasonPhrase}");
                }
                else
                {
                    return await ReadTokenResponseAsync(response);
                }
            }
        }

        /// <summary>
        /// Parses the JSON body; the three token fields are required, and any other properties are
        /// ignored.
        /// </summary>
        private async Task<TokenResponse> ReadTokenResponseAsync(HttpResponseMessage response)
        {
            using (var stream = await response.Content.ReadAsStreamAsync())
            using (var streamReader = new IO.StreamReader(stream))
            using (var jsonTextReader = new JsonTextReader(streamReader))
            {
                var jObject = (await JToken.ReadFromAsync(jsonTextReader)) as JObject;

                // A body that is not a JSON object, such as an array, gives null here and is
                // rejected like one missing a field.
                if (jObject is null || !jObject.ContainsKey("access_token") || !jObject.ContainsKey("refresh_token") || !jObject.ContainsKey("token_type"))
                {
                    throw new Exception("Invalid OAuth token response");
                }

                var accessToken = jObject["access_token"].Value<string>();
                var refreshToken = jObject["refresh_token"].Value<string>();
                var tokenType = jObject["token_type"].Value<string>();

                return new TokenResponse(accessToken, refreshToken, tokenType);
            }
        }

        /// <summary>
        /// OAuthSessionAuthentication takes the token type first, unlike TokenResponse.
        /// </summary>
        private static OAuthSessionAuthentication CreateAuthentication(TokenResponse tokens)
        {
            return new OAuthSessionAuthentication(tokens.TokenType, tokens.AccessToken, tokens.RefreshToken);
        }

        /// <summary>
        /// Best-effort sign-out: it never throws, and non-OAuth data is silently ignored.
        /// </summary>
        public async Task RevokeAsync(ISessionReauthenticationData reauthenticationData, CancellationToken cancellationToken = default)
        {
            var oAuthReauthenticationData = reauthenticationData as OAuthSessionReauthenticationData;

            if (oAuthReauthenticationData is null)
            {
                return;
            }

            try
            {
                var message = new HttpRequestMessage(HttpMethod.Post, _authServerConfiguration.RevocationEndpoint);
                message.Content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("token", oAuthReauthenticationData.RefreshToken),
                    new KeyValuePair<string, string>(CLIENT_ID, _oAuthConfiguration.ClientId)
                });

                var nativeHandler = _nativeHttpClientHandlerFactory.Create();
                nativeHandler.CustomServerTrust = _sessionEndpoint.CustomServerTrust;

                using (var client = _httpClientFactory.Create(nativeHandler))
                using (var response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        // A failed revocation is logged but not reported to the caller.
                        Logger.Error($"Failed to revoke refresh token {response.StatusCode}: {response.ReasonPhrase}");
                        return;
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error($"Failed to revoke refresh token", exception);
            }
        }

        /// <summary>
        /// Reads the server's endpoint document; the result is the OAuthServerConfiguration the
        /// constructor needs. A null result covers no configuration URI, a non-success status, a
        /// request error or an unusable body, and only some of these are logged. The HttpClient
        /// belongs to the caller and is not disposed here.
        /// </summary>
        public static async Task<OAuthServerConfiguration> GetAuthServerConfigurationAsync(IOAuthConfiguration oAuthConfiguration, HttpClient httpClient, ISessionEndpoint sessionEndpoint, CancellationToken cancellationToken = default)
        {
            var uri = oAuthConfiguration.GetConfigurationUri(sessionEndpoint);

            // With no configuration URI for this endpoint, null is returned without any request.
            if (uri is null)
            {
                return null;
            }

            try
            {
                using (var httpResponse = await httpClient.GetAsync(uri, cancellationToken))
                {
                    if (httpResponse.IsSuccessStatusCode)
                    {
                        return await ReadOAuthServerConfigurationAsync(httpResponse, cancellationToken);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error($"Error while getting oauth server configuration at \"{uri}\".", exception);
            }

            return null;
        }

        /// <summary>
        /// Returns null instead of throwing for any parse problem.
        /// </summary>
        private static async Task<OAuthServerConfiguration> ReadOAuthServerConfigurationAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            try
            {
                using (var stream = await response.Content.ReadAsStreamAsync())
                using (var streamReader = new IO.StreamReader(stream))
                using (var jsonTextReader = new JsonTextReader(streamReader))
                {
                    var jObject = (await JToken.ReadFromAsync(jsonTextReader, cancellationToken)) as JObject;

                    // All three endpoints must be present; a document lacking revocation_endpoint
                    // is rejected even though only sign-out uses it.
                    if (jObject is null || !jObject.ContainsKey("authorization_endpoint") || !jObject.ContainsKey("token_endpoint") || !jObject.ContainsKey("revocation_endpoint"))
                    {
                        Logger.Info("Endpoints missing in OAuth server configuration response.");
                        return null;
                    }

                    // A relative or malformed address makes the Uri constructor throw, which the
                    // catch below turns into null.
                    var authorizationUri = new Uri(jObject["authorization_endpoint"].Value<string>());
                    var tokenUri = new Uri(jObject["token_endpoint"].Value<string>());
                    var revocationUri = new Uri(jObject["revocation_endpoint"].Value<string>());

                    return new OAuthServerConfiguration(authorizationUri, tokenUri, revocationUri);
                }
            }
            catch (Exception)
            {
                Logger.Info("OAuth server configuration endpoint returned invalid response.");
            }

            return null;
        }

        /// <summary>
        /// Immutable holder for the three fields read from a token response; it never leaves this
        /// class.
        /// </summary>
        private class TokenResponse
        {
            public string AccessToken { get; }
            public string RefreshToken { get; }
            public string TokenType { get; }

            public TokenResponse(string accessToken, string refreshToken, string tokenType)
            {
                AccessToken = accessToken;
                RefreshToken = refreshToken;
                TokenType = tokenType;
            }
        }
    }
}
