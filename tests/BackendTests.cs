/*
 * Runs the backend's request pipeline without a network. ServerHandler stands in for the HTTP
 * stack: it records each outgoing request with its merged headers and body, then returns an answer
 * the test supplies. HandlerHttpExecutor plugs that handler into HttpSessionFactory, so
 * RestSession, HttpSession, BackendSession and the backend classes build real requests against it.
 * The tests check how calls become URIs, headers and JSON bodies, how answers and error statuses
 * turn into entities or BackendException subclasses, and how a session keeps its cookie and server
 * version between calls. GwBackendServerTests instead sends real HTTP through
 * ManagedHttpExecutorFactory to the server that CrmServerFixture provides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Initialization;
using DorvaLin.CrossApp.gW.Configuration;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Http;
using LorleRix.Backend.Http.Authentication;
using LorleRix.Backend.Http.Exceptions;
using LorleRix.Backend.Http.ServerCertificates;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Rest.Calls;
using LorleRix.Backend.Server;
using LorleRix.Backend.Server.Configuration;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Session;
using LorleRix.DomainEntity;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DorvaLin.Tests
{
    // 024's ServerFeatureSet keeps its configuration and session in static fields, so the tests that
    // build one must not run side by side.
    /// <summary>
    /// Runs the backend's REST calls through RestSession, HttpSession and the HttpClient based
    /// executor against a message handler written here, which records each request and answers it.
    /// </summary>
    [Collection("024 ServerFeatureSet")]
    public class BackendTests
    {
        /// <summary>
        /// A snapshot of a sent request that is taken in SendAsync, so tests can assert on it after
        /// the HttpRequestMessage is gone. Headers ignores case, so a lookup such as "Content-Type"
        /// matches however the stack spelled the name.
        /// </summary>
        private sealed class RecordedRequest
        {
            public HttpMethod Method;
            public Uri Uri;
            public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public string Body;
        }

        /// <summary>
        /// Answers every request from _answer and appends it to Requests in send order, which is
        /// why tests read Single(), Last() or an index.
        /// </summary>
        private sealed class ServerHandler : HttpMessageHandler
        {
            private readonly Func<RecordedRequest, HttpResponseMessage> _answer;
            public readonly List<RecordedRequest> Requests = new List<RecordedRequest>();

            public ServerHandler(Func<RecordedRequest, HttpResponseMessage> answer)
            {
                _answer = answer;
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var recorded = new RecordedRequest { Method = request.Method, Uri = request.RequestUri };
                foreach (var header in request.Headers)
                {
                    // A header with several values is stored as one string, for example two Accept
                    // values as "a,b". A later header with the same name overwrites an earlier
                    // one.
                    recorded.Headers[header.Key] = string.Join(",", header.Value);
                }
                // Content headers such as Content-Type live on HttpContent, not on the request, so
                // they reach Headers only through this branch. A request without content, such as
                // a plain GET, leaves Body null.
                if (request.Content != null)
                {
                    foreach (var header in request.Content.Headers)
                    {
                        recorded.Headers[header.Key] = string.Join(",", header.Value);
                    }
                    // The body is read before _answer runs, so an answer function can branch on
                    // it.
                    recorded.Body = await request.Content.ReadAsStringAsync(cancellationToken);
                }
                Requests.Add(recorded);
                var response = _answer(recorded);
                // The response carries its request, as responses from HttpClient do, so code that
                // reads response.RequestMessage sees the message that was actually sent.
                response.RequestMessage = request;
                return response;
            }
        }

        /// <summary>
        /// The program's executor with the test's handler in place of the platform handler.
        /// </summary>
        private sealed class HandlerHttpExecutor : HttpExecutorBase, IHttpExecutorFactory
        {
            private readonly HttpMessageHandler _handler;

            public HandlerHttpExecutor(HttpMessageHandler handler)
            {
                _handler = handler;
            }

            /// <summary>
            /// Create returns this same instance, so every HttpSession made by the factory sends
            /// through the same handler and records into the same list.
            /// </summary>
            public IHttpExecutor Create() => this;

            public override async Task<HttpResponse> ExecuteAsync(Uri uri, HttpRequest request, HttpEndpoint endpoint, IEnumerable<Cookie> cookies, CancellationToken? cancellationToken = null)
            {
                // A new HttpClientHandler is handed only to the base class's request building. The
                // message itself is then sent through _handler, which is the one the test
                // inspects.
                var requestMessage = await CreateRequestMessageAsync(uri, request, new HttpClientHandler(), endpoint.Authentication, cookies);
                // The request's own Timeout is carried onto the client, so timeouts act as they
                // would with the platform handler.
                var client = new HttpClient(_handler, disposeHandler: false) { Timeout = request.Timeout };
                return await SendRequestAsync(request, cancellationToken, client, requestMessage);
            }
        }

        /// <summary>
        /// Builds a canned response. When json is null the response gets no content from here,
        /// which is what the 404, 304 and 401 rows rely on. Headers are added without validation,
        /// so values such as a weak ETag W/"v2", a Set-Cookie or a Location go in exactly as
        /// written. Only response headers can be set this way, not content headers.
        /// </summary>
        private static HttpResponseMessage Answer(HttpStatusCode status, string json = null, params (string Name, string Value)[] headers)
        {
            var response = new HttpResponseMessage(status);
            if (json != null)
            {
                response.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }
            foreach (var header in headers)
            {
                response.Headers.TryAddWithoutValidation(header.Name, header.Value);
            }
            return response;
        }

        private static IRestSession CreateRestSession(ServerHandler handler, IHttpAuthentication authentication = null)
        {
            var httpSession = new HttpSessionFactory(new HandlerHttpExecutor(handler))
                .Create(new HttpEndpoint("crm.example.test", 8443, "https", authentication));
            return new RestSessionFactory(new StaticProductKeyProvider("PRODUCT-KEY"))
                .Create(RestApi.Xrm, "/xrm/rest/", httpSession);
        }

        [Fact]
        public async Task Call_request_is_built_from_its_attributes()
        {
            var handler = new ServerHandler(request => Answer(HttpStatusCode.OK, "{\"databaseValue\":\"F\"}"));
            var restSession = CreateRestSession(handler, new BasicAuthentication("anna", "secret"));

            RestResponse<GuessedGender> restResponse;
            // The language sits on a shared current resolver. The finally block puts it back to
            // null so that later tests do not send "de" as their Accept-Language.
            BackendLanguageResolver.Current.Language = "de";
            try
            {
                restResponse = await restSession.ExecuteAsync(new GwGuessGenderRestCall("Anna&Lena"));
            }
            finally
            {
                BackendLanguageResolver.Current.Language = null;
            }

            var sent = handler.Requests.Single();
            Assert.Equal(HttpMethod.Get, sent.Method);
            // The attribute value "Anna&Lena" must be escaped to Anna%26Lena. Left raw, the "&"
            // would split it into two query parameters.
            Assert.Equal("https://crm.example.test:8443/xrm/rest/v6.0/type/address/gender?christianname=Anna%26Lena", sent.Uri.AbsoluteUri);
            Assert.Equal("application/json", sent.Headers["Accept"]);
            Assert.Equal("de", sent.Headers["Accept-Language"]);
            Assert.Equal("PRODUCT-KEY", sent.Headers["X-ZALDETOR-PRODUCT-KEY"]);
            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("anna:secret")), sent.Headers["Authorization"]);
            Assert.Equal("F", restResponse.Entity.DatabaseValue);
        }

        [Fact]
        public async Task Post_call_sends_its_body_property_as_json_and_reads_the_created_guid()
        {
            // The answer has no body, only a Location header. The call is expected to take the
            // created GUID from the path segment before "/ical".
            var handler = new ServerHandler(request => Answer(HttpStatusCode.OK, null,
                ("Location", "https://crm.example.test:8443/xrm/rest/v6.0/type/appointment/1E0E5F30B1A14F8A9A7C3D2E1F0A9B8C/ical")));
            var restSession = CreateRestSession(handler);
            var invitation = new InvitationManagementRequest { EmailAddress = "anna@example.test", ICsCommand = "ACCEPT", ICalSource = "BEGIN:VCALENDAR" };

            var restResponse = await restSession.ExecuteAsync(new InvitationmanagementRestCall(invitation));

            var sent = handler.Requests.Single();
            Assert.Equal(HttpMethod.Post, sent.Method);
            // Only the path is compared here; host and port come from CreateRestSession, as the
            // first test already checks.
            Assert.Equal("/xrm/rest/v6.0/type/appointment/ical", sent.Uri.AbsolutePath);
            Assert.StartsWith("application/json", sent.Headers["Content-Type"]);
            var body = JObject.Parse(sent.Body);
            Assert.Equal("anna@example.test", (string)body["emailAddress"]);
            Assert.Equal("ACCEPT", (string)body["icscommand"]);
            Assert.Equal("BEGIN:VCALENDAR", (string)body["icalsource"]);
            // The 32-hex-digit segment of the Location header becomes the response entity.
            Assert.Equal(new GUID("1E0E5F30B1A14F8A9A7C3D2E1F0A9B8C"), restResponse.Entity);
        }

        [Fact]
        public async Task Answer_is_parsed_into_the_entity_with_its_etag()
        {
            // The four JSON fields combine into the version productversion.major.minor.build, so
            // "8","2","1","7" gives Version(8, 2, 1, 7). The answer's weak tag W/"v2" is expected
            // back as the bare ETag "v2".
            var handler = new ServerHandler(request => Answer(HttpStatusCode.OK,
                "{\"productversion\":\"8\",\"major\":\"2\",\"minor\":\"1\",\"build\":\"7\"}", ("ETag", "W/\"v2\"")));
            var restSession = CreateRestSession(handler);

            var restResponse = await restSession.ExecuteAsync(new GetServerVersionInformationRestCall { IfNoneMatchEtag = "v1" });

            // IfNoneMatchEtag "v1" is sent in quotes, as "\"v1\"", so the call adds the quoting
            // that an entity tag needs.
            Assert.Equal("\"v1\"", handler.Requests.Single().Headers["If-None-Match"]);
            Assert.True(restResponse.HasSucceeded);
            Assert.Equal(new Version(8, 2, 1, 7), restResponse.Entity.Version);
            Assert.True(restResponse.Entity.IsValid);
            Assert.Equal("v2", restResponse.Entity.ETag);
        }

        /// <summary>
        /// Each row holds an answer, the exact exception type expected, the expected ExceptionCode
        /// (checked only for InternalServerErrorException) and the expected ErrorMessageToDisplay.
        /// The two 401 rows differ only by the X-Auth-Failure-Reason header: "invalid-licence"
        /// gives MissingLicenseException, and its absence gives UnauthenticatedException.
        /// </summary>
        public static IEnumerable<object[]> ErrorAnswers()
        {
            yield return new object[] { Answer(HttpStatusCode.NotFound), typeof(NotFoundException), null, null };
            yield return new object[] { Answer(HttpStatusCode.NotModified), typeof(NotModifiedException), null, null };
            yield return new object[] { Answer(HttpStatusCode.PreconditionFailed), typeof(IncorrectETagException), null, null };
            yield return new object[] { Answer(HttpStatusCode.Unauthorized, null, ("X-Auth-Failure-Reason", "invalid-licence")), typeof(MissingLicenseException), null, null };
            yield return new object[] { Answer(HttpStatusCode.Unauthorized), typeof(UnauthenticatedException), null, null };
            var withCode = Answer(HttpStatusCode.InternalServerError);
            // Content is set after Answer so the page goes out as plain text rather than JSON. The
            // code is read from the element whose id is exceptionCode.
            withCode.Content = new StringContent("<html><div id=\"exceptionCode\">DATABASE_LOCKED</div></html>");
            yield return new object[] { withCode, typeof(InternalServerErrorException), "DATABASE_LOCKED", null };
            var withValidation = Answer(HttpStatusCode.InternalServerError);
            // The text after "VALIDATION_ERROR[NAME]: " is expected as the message to display,
            // while ExceptionCode stays null for this row.
            withValidation.Content = new StringContent("<div id=\"message\">VALIDATION_ERROR[NAME]: Name is missing</div>");
            yield return new object[] { withValidation, typeof(InternalServerErrorException), null, "Name is missing" };
        }

        [Theory]
        [MemberData(nameof(ErrorAnswers))]
        public async Task Error_answer_becomes_the_matching_backend_exception(HttpResponseMessage answer, Type expected, string exceptionCode, string messageToDisplay)
        {
            var handler = new ServerHandler(request => answer);
            var restSession = CreateRestSession(handler);

            // ThrowsAnyAsync accepts any subclass of BackendException. The next line then pins the
            // exact type, since the rows expect several different subclasses.
            var exception = await Assert.ThrowsAnyAsync<BackendException>(() => restSession.ExecuteAsync(new GetServerVersionInformationRestCall()));

            Assert.IsType(expected, exception);
            Assert.Equal(messageToDisplay, exception.ErrorMessageToDisplay);
            if (exception is InternalServerErrorException serverError)
            {
                Assert.Equal(exceptionCode, serverError.ExceptionCode);
            }
        }

        /// <summary>
        /// A 500 page with a space after its exception code is wrapped at once, not after an endless search for the code.
        /// </summary>
        [Fact]
        public async Task Server_error_page_with_a_space_after_its_exception_code_is_wrapped_at_once()
        {
            var page = "<html><div id=\"exceptionCode\">RECORD_LOCKED_BY_ANOTHER_SESSION </div></html>";
            // WrapStatus runs on a pool thread, and the 10-second delay races it. If wrapping
            // never returns, the delay wins, Assert.Same fails, and the test ends instead of
            // hanging.
            var wrapping = Task.Run(() => BackendExceptionWrapper.WrapStatus(
                new HttpRequestStatusException(new Uri("https://crm.example.test/"), HttpStatusCode.InternalServerError, page)));

            Assert.Same(wrapping, await Task.WhenAny(wrapping, Task.Delay(TimeSpan.FromSeconds(10))));
            Assert.IsType<InternalServerErrorException>(await wrapping);
        }
        private sealed class FixedEndpointController : IHttpSessionController, IRestSessionController
        {
            public HttpEndpoint Endpoint { get; } = new HttpEndpoint("crm.example.test", 443, "https");

            public Task<HttpFailureResolution> OnAuthenticationFailureAsync(Uri failedUri) => Task.FromResult(HttpFailureResolution.Fail);

            public Task<HttpFailureResolution> OnServerCertificateVerificationFailureAsync(Uri failedUri, LorleRix.Backend.Http.ServerCertificates.ServerCertificate serverCertificate) => Task.FromResult(HttpFailureResolution.Fail);

            public bool Supports(RestApi restApi) => restApi == RestApi.Sso || restApi == RestApi.AuthServer;

            public string GetPath(RestApi restApi) => restApi == RestApi.Sso ? "/sso/" : restApi == RestApi.AuthServer ? "/auth/" : null;
        }

        [Fact]
        public async Task Session_logs_in_keeps_its_cookie_and_logs_off()
        {
            // Routes by method and path: SSO login, session list and deletion of session s2. Any
            // other request gets 404.
            var handler = new ServerHandler(request =>
            {
                if (request.Method == HttpMethod.Get && request.Uri.AbsolutePath == "/sso/login")
                {
                    var login = Answer(HttpStatusCode.OK, null, ("Set-Cookie", "SSOSESSION=abc123; Path=/"));
                    // The ticket is the plain-text body of the login answer.
                    login.Content = new StringContent("TICKET-4711");
                    return login;
                }
                if (request.Method == HttpMethod.Get && request.Uri.AbsolutePath == "/auth/v2/sessions")
                {
                    return Answer(HttpStatusCode.OK, "[{\"id\":\"s1\",\"currentSession\":true},{\"id\":\"s2\"}]");
                }
                if (request.Method == HttpMethod.Delete && request.Uri.AbsolutePath == "/auth/v2/sessions/s2")
                {
                    return Answer(HttpStatusCode.NoContent);
                }
                return Answer(HttpStatusCode.NotFound);
            });
            var backendSession = new BackendSession(new HttpSessionFactory(new HandlerHttpExecutor(handler)),
                new RestSessionFactory(new StaticProductKeyProvider("PRODUCT-KEY")));
            var controller = new FixedEndpointController();
            backendSession.Setup(controller, controller);
            // AuthBackend gets the ServerFeatureSet along with the session. The first assertion
            // shows it refuses the session calls while no server version is set.
            var serverFeatureSet = new ServerFeatureSet(new TortaVelServerConfiguration(), backendSession);
            var authBackend = new AuthBackend(backendSession, serverFeatureSet);

            // Before the server version is known, the session endpoints count as missing and
            // nothing is sent.
            await Assert.ThrowsAsync<NotSupportedOnBackendException>(() => authBackend.LogoffSessionAsync("s2"));
            Assert.Empty(handler.Requests);

            var ticket = await new SsoBackend(backendSession).LoginAsync("CRM", "de");

            Assert.Equal("TICKET-4711", ticket);
            Assert.Equal("https://crm.example.test/sso/login?database=CRM&language=de", handler.Requests[0].Uri.AbsoluteUri);

            // With version 8.2.0 on the session's metadata, the same calls that were refused
            // before are now sent.
            backendSession.Metadata.ServerVersion = new ServerVersionInformation(8, 2, 0);
            var sessions = await authBackend.GetSessionsAsync();
            await authBackend.LogoffSessionAsync(sessions.Single(session => !session.CurrentSession).Id);

            Assert.Equal(new[] { "s1", "s2" }, sessions.Select(session => session.Id));
            var logoff = handler.Requests.Last();
            Assert.Equal(HttpMethod.Delete, logoff.Method);
            Assert.Equal("/auth/v2/sessions/s2", logoff.Uri.AbsolutePath);
            Assert.Equal("SSOSESSION=abc123", logoff.Headers["Cookie"]);
        }
            /// <summary>
            /// Serves only RestApi.Default at "/xrm/rest/" with the given authentication, on port
            /// 443.
            /// </summary>
            private sealed class XrmEndpointController : IHttpSessionController, IRestSessionController
        {
            public XrmEndpointController(IHttpAuthentication authentication)
            {
                Endpoint = new HttpEndpoint("crm.example.test", 443, "https", authentication);
            }

            public HttpEndpoint Endpoint { get; }

            public Task<HttpFailureResolution> OnAuthenticationFailureAsync(Uri failedUri) => Task.FromResult(HttpFailureResolution.Fail);

            public Task<HttpFailureResolution> OnServerCertificateVerificationFailureAsync(Uri failedUri, LorleRix.Backend.Http.ServerCertificates.ServerCertificate serverCertificate) => Task.FromResult(HttpFailureResolution.Fail);

            public bool Supports(RestApi restApi) => restApi == RestApi.Default;

            public string GetPath(RestApi restApi) => restApi == RestApi.Default ? "/xrm/rest/" : null;
        }

        [Fact]
        public async Task Gw_backend_logs_in_on_its_session_refuses_a_wrong_password_and_is_gone_after_logout()
        {
            var password = "anna:secret";
            // Only checklogin is answered. It returns 200 when the Authorization header equals
            // Basic of the expected "user:password", otherwise 401, which the backend turns into
            // UnauthenticatedException.
            var handler = new ServerHandler(request =>
            {
                if (request.Uri.AbsolutePath != "/xrm/rest/v6.0/checklogin")
                {
                    return Answer(HttpStatusCode.NotFound);
                }
                var expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(password));
                return request.Headers.TryGetValue("Authorization", out var sent) && sent == expected
                    ? Answer(HttpStatusCode.OK)
                    : Answer(HttpStatusCode.Unauthorized);
            });
            var httpSessionFactory = new HttpSessionFactory(new HandlerHttpExecutor(handler));
            var restSessionFactory = new RestSessionFactory(new StaticProductKeyProvider("PRODUCT-KEY"));
            var backendSession = new BackendSession(httpSessionFactory, restSessionFactory);
            var controller = new XrmEndpointController(new BasicAuthentication("anna", "secret"));
            backendSession.Setup(controller, controller);
            // Only the backend session is passed and every other dependency is null. This test
            // uses nothing but CheckLogin, availability and InvokeOnSessionAsync.
            IOnlineBackend backend = new GwBackend(backendSession, null, null, null, null, null, null, null);

            // Available becomes true once Setup has given the backend session its controllers.
            Assert.True(backend.Available);
            await backend.CheckLogin();

            var login = handler.Requests.Single();
            Assert.Equal(HttpMethod.Get, login.Method);
            Assert.Equal("https://crm.example.test/xrm/rest/v6.0/checklogin", login.Uri.AbsoluteUri);
            Assert.Equal("PRODUCT-KEY", login.Headers["X-ZALDETOR-PRODUCT-KEY"]);

            // The login page checks a password on a one-off session, as BasicSessionAuthenticator does.
            var oneOff = restSessionFactory.Create(RestApi.Online, "/xrm/rest/",
                httpSessionFactory.Create(new HttpEndpoint("crm.example.test", 443, "https", new BasicAuthentication("anna", "wrong"))));
            await Assert.ThrowsAsync<UnauthenticatedException>(() => backend.InvokeOnSessionAsync(oneOff, b => b.CheckLogin()));

            // Reset drops the session's setup. After it the backend reports unavailable, and
            // CheckLogin fails before sending, so the count stays at 2: the set-up login and the
            // one-off check.
            backendSession.Reset();

            Assert.False(backend.Available);
            await Assert.ThrowsAsync<NotSupportedOnBackendException>(() => backend.CheckLogin());
            Assert.Equal(2, handler.Requests.Count);
        }

        /// <summary>
        /// A certificate named "api*.example.com" covers "api1.example.com" and "api.example.com", but not a host with
        /// a further label between "api" and ".example.com".
        /// </summary>
        [Fact]
        public void Partial_wildcard_certificate_covers_one_label_only()
        {
            // The self-signed certificate has only a subject CN and no alternative names, so
            // hostname matching rests on "api*.example.com". Its validity runs from a day ago to
            // 30 days ahead, so dates play no part.
            using var key = System.Security.Cryptography.RSA.Create(2048);
            var request = new System.Security.Cryptography.X509Certificates.CertificateRequest("CN=api*.example.com", key,
                System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
            using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));

            // The partial wildcard matches "api1" and also the empty suffix "api".
            // "api1.crm.example.com" fails because it adds a label before ".example.com".
            Assert.True(ServerCertificateValidator.HasValidHostname(certificate, "api1.example.com", false));
            Assert.True(ServerCertificateValidator.HasValidHostname(certificate, "api.example.com", false));
            Assert.False(ServerCertificateValidator.HasValidHostname(certificate, "api1.crm.example.com", false));
        }

        /// <summary>
        /// The Open backend keeps an e-mail's body in its field value; the e-mail's content type says whether it is HTML.
        /// </summary>
        [Fact]
        public void Open_backend_reads_an_email_body_in_the_format_its_content_type_names()
        {
            // The handler is built with null. GetTextFieldDescription is non-public and is reached
            // by reflection with (type name, field name, null, data object). If its name or
            // parameters change, GetMethod returns null or Invoke throws, and the test fails.
            var handler = new LorleRix.Backend.Services.Text.OpenBackendTextFieldHandler(null);
            var email = new DataObject(ObjectTypeNames.EMail);
            email.SetField(FieldNames.EMail.Body, "<p>Hello</p>");
            // The content type carries a charset parameter, and the format is still expected to be
            // Html.
            email.SetField(FieldNames.EMail.ContentType, "text/html; charset=utf-8");
            var body = (LorleRix.Backend.Services.Text.TextFieldDescription) typeof(LorleRix.Backend.Services.Text.OpenBackendTextFieldHandler)
                .GetMethod("GetTextFieldDescription", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(handler, new object[] { ObjectTypeNames.EMail, FieldNames.EMail.Body, null, email });

            Assert.Equal(LorleRix.Backend.Services.Text.TextFieldContentFormat.Html, handler.GetContentFormat(email, body));
        }
    }

    /// <summary>
    /// GwBackend on the app's backend session against the CRM server replacement: the first calls
    /// of the app's login path.
    /// </summary>
    [Collection("024 ServerFeatureSet")]
    public class GwBackendServerTests : IClassFixture<CrmServerFixture>
    {
        private readonly CrmServerFixture _server;

        public GwBackendServerTests(CrmServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Takes host, port and scheme from the fixture's address and serves only RestApi.Default
        /// at "/genesisrest.svc/". Authentication and certificate failures resolve to Fail.
        /// </summary>
        private sealed class ServerController : IHttpSessionController, IRestSessionController
        {
            public ServerController(Uri address, IHttpAuthentication authentication)
            {
                Endpoint = new HttpEndpoint(address.Host, address.Port, address.Scheme, authentication);
            }

            public HttpEndpoint Endpoint { get; }

            public Task<HttpFailureResolution> OnAuthenticationFailureAsync(Uri failedUri) => Task.FromResult(HttpFailureResolution.Fail);

            public Task<HttpFailureResolution> OnServerCertificateVerificationFailureAsync(Uri failedUri, LorleRix.Backend.Http.ServerCertificates.ServerCertificate serverCertificate) => Task.FromResult(HttpFailureResolution.Fail);

            public bool Supports(RestApi restApi) => restApi == RestApi.Default;

            public string GetPath(RestApi restApi) => restApi == RestApi.Default ? "/genesisrest.svc/" : null;
        }

        // GwBackend on a backend session signed in to the replacement as the user, as the app's login sets it up.
        private (BackendSession Session, ServerFeatureSet Features, IOnlineBackend Backend) Connect(string user, string password)
        {
            // Sends over real HTTP through ManagedHttpExecutorFactory instead of a test handler.
            // The product key provider is given three values here.
            var backendSession = new BackendSession(new HttpSessionFactory(new ManagedHttpExecutorFactory()),
                new RestSessionFactory(new StaticProductKeyProvider("GENERAL", "DEVICE", "2.1")));
            var controller = new ServerController(_server.ServerAddress, new BasicAuthentication(user, password));
            backendSession.Setup(controller, controller);
            var serverFeatureSet = new ServerFeatureSet(new GwServerConfiguration(), backendSession);
            // The same ServerFeatureSet is returned and also passed to GwBackend, so the metadata
            // test can give it to MetadataInitializer.
            return (backendSession, serverFeatureSet, new GwBackend(backendSession, null, null, null, null, serverFeatureSet, null, null));
        }

        [Fact]
        public async Task Gw_backend_runs_the_first_calls_of_the_login_path_and_the_user_lacks_the_mobile_licence()
        {
            var (backendSession, _, backend) = Connect("ben", "ben-secret");

            await backend.CheckLogin();
            var version = await backend.GetServerVersionInformation();
            // As AppSession does, the version is kept on the session; the server features follow it.
            backendSession.Metadata.ServerVersion = version;
            var user = await backend.GetUserSelf();
            var generalSettings = await backend.GetGeneralSettings();

            Assert.True(version.IsValid);
            Assert.Equal("EUR", generalSettings.CurrencySetting.CurrencyCode);
            Assert.Contains("CHANGEPASSWORD", user.PrivilegedOperations);
            Assert.False(user.AllowMobileApps);
        }

        /// <summary>
        /// The types get the server's metadata together with the appointments' sync info and the address fields
        /// that contact persons share with their organisation (both only logged when they fail).
        /// </summary>
        [Fact]
        public async Task Metadata_at_login_gives_appointments_their_sync_info_and_addresses_the_fields_contacts_share()
        {
            var (backendSession, serverFeatureSet, backend) = Connect("anna", "anna-secret");
            await backend.CheckLogin();
            backendSession.Metadata.ServerVersion = await backend.GetServerVersionInformation();

            // Only Address and Appointment get stub definitions, which MetadataInitializer then
            // fills from the server.
            var repository = new ObjectTypeDefinitionRepository();
            repository.ConfigureStubObjectTypeDefinitions(new[] { ObjectTypeNames.Address, ObjectTypeNames.Appointment });
            await new MetadataInitializer(repository, backend, serverFeatureSet, backendSession, new GwObjectTypeNameConfiguration(null)).InitializeAsync();

            var appointment = repository.ResolveByObjectTypeName(ObjectTypeNames.Appointment);
            Assert.NotNull(appointment.SyncInfo);
            Assert.Equal(ObjectTypeNames.Appointment, appointment.SyncInfo.DataObjectType);
            Assert.False(string.IsNullOrEmpty(appointment.SyncInfo.ETag));
            var address = repository.ResolveByObjectTypeName(ObjectTypeNames.Address);
            // On address, TOWN1 is expected to carry a relation that is synchronized but not
            // editable for contacts, while NAME carries none.
            Assert.NotNull(address.Fields[(FieldName)"TOWN1"].AddressFieldRelation);
            Assert.True(address.Fields[(FieldName)"TOWN1"].AddressFieldRelation.Synchronized);
            Assert.False(address.Fields[(FieldName)"TOWN1"].AddressFieldRelation.EditableForContacts);
            Assert.Null(address.Fields[(FieldName)"NAME"].AddressFieldRelation);
        }
    }
}
