// Stand-in for the sign-in service (an OAuth 2 authorization server with PKCE) that a CRM server may offer beside its REST
// API, under identity/ of its base path; the replacement offers it when started with "--identity on". It answers for the
// replacement's users: its discovery document, the authorize page (a sign-in form; a user's name and password send the
// browser back to the app's redirect URI with a code and the state), the token endpoint (the code with its verifier, or a
// refresh token, gives bearer tokens, which the REST API then takes) and the revocation endpoint.
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace CrmServer
{
    public sealed class IdentityProvider
    {
        private readonly CrmStore _store;
        private readonly object _lock = new object();
        private readonly Dictionary<string, (CrmUser User, string Challenge)> _codes = new Dictionary<string, (CrmUser, string)>();
        private readonly Dictionary<string, CrmUser> _accessTokens = new Dictionary<string, CrmUser>();
        private readonly Dictionary<string, CrmUser> _refreshTokens = new Dictionary<string, CrmUser>();

        public IdentityProvider(CrmStore store)
        {
            _store = store;
        }

        /// <summary>The user an access token was given to, or null.</summary>
        public CrmUser UserOf(string accessToken)
        {
            lock (_lock)
            {
                return _accessTokens.GetValueOrDefault(accessToken);
            }
        }

        /// <summary>Answers the requests under identity/ (after any base path); false for any other.</summary>
        public async Task<bool> HandleAsync(HttpContext context)
        {
            var request = context.Request;
            var path = request.Path.Value ?? string.Empty;
            int at = path.IndexOf("/identity/", StringComparison.Ordinal);
            if (at < 0)
            {
                return false;
            }
            var baseUrl = request.Scheme + "://" + request.Host + path.Substring(0, at) + "/identity/";
            switch (path.Substring(at + "/identity/".Length))
            {
                case ".well-known/oauth-authorization-server":
                    await context.Response.WriteAsJsonAsync(new
                    {
                        issuer = baseUrl,
                        authorization_endpoint = baseUrl + "authorize",
                        token_endpoint = baseUrl + "token",
                        revocation_endpoint = baseUrl + "revoke",
                    });
                    return true;
                case "authorize":
                    await AuthorizeAsync(context);
                    return true;
                case "token" when request.Method == "POST":
                    await TokenAsync(context);
                    return true;
                case "revoke" when request.Method == "POST":
                    var form = await request.ReadFormAsync();
                    lock (_lock)
                    {
                        _refreshTokens.Remove(form["token"].ToString());
                    }
                    return true;
                default:
                    return false;
            }
        }

        // GET shows the sign-in form, which posts to the same address; a POST with a user's name and password redirects
        // to the app's redirect URI with a code, which keeps the code challenge for the token request.
        private async Task AuthorizeAsync(HttpContext context)
        {
            var query = context.Request.Query;
            CrmUser user = null;
            if (context.Request.Method == "POST")
            {
                var form = await context.Request.ReadFormAsync();
                user = _store.FindUser(form["username"], form["password"]);
            }
            if (user == null)
            {
                context.Response.StatusCode = context.Request.Method == "POST" ? (int)HttpStatusCode.Unauthorized : (int)HttpStatusCode.OK;
                context.Response.ContentType = "text/html; charset=utf-8";
                await context.Response.WriteAsync("<!DOCTYPE html><title>Sign in</title><form method=\"post\">"
                    + $"<input name=\"username\" value=\"{WebUtility.HtmlEncode(query["suggested_username"])}\">"
                    + "<input name=\"password\" type=\"password\"><button>Sign in</button></form>");
                return;
            }
            var code = NewToken();
            lock (_lock)
            {
                _codes[code] = (user, query["code_challenge"]);
            }
            context.Response.Redirect(query["redirect_uri"] + "?code=" + code + "&state=" + Uri.EscapeDataString(query["state"].ToString()));
        }

        private async Task TokenAsync(HttpContext context)
        {
            var form = await context.Request.ReadFormAsync();
            CrmUser user = null;
            lock (_lock)
            {
                if (form["grant_type"] == "authorization_code" && _codes.Remove(form["code"].ToString(), out var grant)
                    && Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(form["code_verifier"].ToString()))) == grant.Challenge)
                {
                    user = grant.User;
                }
                else if (form["grant_type"] == "refresh_token")
                {
                    _refreshTokens.Remove(form["refresh_token"].ToString(), out user);
                }
            }
            if (user == null)
            {
                context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
                await context.Response.WriteAsJsonAsync(new { error = "invalid_grant" });
                return;
            }
            var accessToken = NewToken();
            var refreshToken = NewToken();
            lock (_lock)
            {
                _accessTokens[accessToken] = user;
                _refreshTokens[refreshToken] = user;
            }
            await context.Response.WriteAsJsonAsync(new { access_token = accessToken, refresh_token = refreshToken, token_type = "Bearer", expires_in = 3600 });
        }

        private static string NewToken() => Base64Url(RandomNumberGenerator.GetBytes(32));

        private static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
