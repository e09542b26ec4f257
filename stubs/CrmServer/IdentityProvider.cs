// Stand-in for the sign-in service (an OAuth 2 authorization server with PKCE) that a CRM server may offer beside its REST
// API, under identity/ of its base path; the replacement offers it when started with "--identity on". It answers for the
// replacement's users: its discovery document, the authorize page (a sign-in form; a user's name and password send the
// browser back to the app's redirect URI with a code and the state), the token endpoint (the code with its verifier, or a
// refresh token, gives bearer tokens, which the REST API then takes) and the revocation endpoint. Each sign-in is a session
// (its tokens, until revoked or ended) that api/v2/sessions lists for its user and ends, one or all.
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
        private readonly Dictionary<string, (CrmUser User, string Challenge, string Client, string Scope)> _codes = new Dictionary<string, (CrmUser, string, string, string)>();
        private readonly Dictionary<string, Session> _accessTokens = new Dictionary<string, Session>();
        private readonly Dictionary<string, Session> _refreshTokens = new Dictionary<string, Session>();
        private readonly List<Session> _sessions = new List<Session>();

        private sealed class Session
        {
            public string Id = NewToken(), Client;
            public string[] Scope;
            public CrmUser User;
            public DateTime FirstAccess = DateTime.UtcNow, LastRefresh = DateTime.UtcNow;
        }

        public IdentityProvider(CrmStore store)
        {
            _store = store;
        }

        /// <summary>The user an access token was given to, or null.</summary>
        public CrmUser UserOf(string accessToken)
        {
            return SessionOf(accessToken)?.User;
        }

        private Session SessionOf(string accessToken)
        {
            lock (_lock)
            {
                return _accessTokens.GetValueOrDefault(accessToken) is { } session && _sessions.Contains(session) ? session : null;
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
            var sub = path.Substring(at + "/identity/".Length);
            switch (sub)
            {
                case "api/v2/sessions":
                case var _ when sub.StartsWith("api/v2/sessions/", StringComparison.Ordinal):
                    await SessionsAsync(context, sub.Substring("api/v2/sessions".Length).Trim('/'));
                    return true;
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
                        if (_refreshTokens.Remove(form["token"].ToString(), out var revoked))
                        {
                            _sessions.Remove(revoked);
                        }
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
                _codes[code] = (user, query["code_challenge"], query["client_id"], query["scope"]);
            }
            context.Response.Redirect(query["redirect_uri"] + "?code=" + code + "&state=" + Uri.EscapeDataString(query["state"].ToString()));
        }

        private async Task TokenAsync(HttpContext context)
        {
            var form = await context.Request.ReadFormAsync();
            Session session = null;
            lock (_lock)
            {
                if (form["grant_type"] == "authorization_code" && _codes.Remove(form["code"].ToString(), out var grant)
                    && Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(form["code_verifier"].ToString()))) == grant.Challenge)
                {
                    session = new Session { User = grant.User, Client = grant.Client, Scope = (grant.Scope ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries) };
                    _sessions.Add(session);
                }
                else if (form["grant_type"] == "refresh_token" && _refreshTokens.Remove(form["refresh_token"].ToString(), out session) && _sessions.Contains(session))
                {
                    session.LastRefresh = DateTime.UtcNow;
                }
                else
                {
                    session = null;
                }
            }
            if (session == null)
            {
                context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
                await context.Response.WriteAsJsonAsync(new { error = "invalid_grant" });
                return;
            }
            var accessToken = NewToken();
            var refreshToken = NewToken();
            lock (_lock)
            {
                _accessTokens[accessToken] = session;
                _refreshTokens[refreshToken] = session;
            }
            await context.Response.WriteAsJsonAsync(new { access_token = accessToken, refresh_token = refreshToken, token_type = "Bearer", expires_in = 3600 });
        }

        // The sessions of the bearer's user: GET lists them (the bearer's own as the current one), DELETE ends the one with
        // the id given after the path, or all of them.
        private async Task SessionsAsync(HttpContext context, string id)
        {
            var header = context.Request.Headers["Authorization"].ToString();
            var current = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? SessionOf(header.Substring(7).Trim()) : null;
            if (current == null)
            {
                context.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
                return;
            }
            object list;
            lock (_lock)
            {
                var mine = _sessions.FindAll(session => session.User == current.User && (id.Length == 0 || session.Id == id));
                if (context.Request.Method == "DELETE")
                {
                    context.Response.StatusCode = mine.Count == 0 ? (int)HttpStatusCode.NotFound : (int)HttpStatusCode.NoContent;
                    _sessions.RemoveAll(mine.Contains);
                    return;
                }
                list = mine.ConvertAll(session => new { id = session.Id, clientDisplayname = session.Client, currentSession = session == current,
                    scope = session.Scope, firstAccess = session.FirstAccess, lastRefresh = session.LastRefresh });
            }
            await context.Response.WriteAsJsonAsync(list);
        }

        private static string NewToken() => Base64Url(RandomNumberGenerator.GetBytes(32));

        private static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
