using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using VelreRa.Http;
using VelreRa.Util;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Http;
using LorleRix.Backend.Interface.Http.Exception;
using LorleRix.Backend.Interface.Http.Interfaces;
using LorleRix.Backend.Interface.QueryModifier;
using LorleRix.Backend.Rest.Common.Http;
using LorleRix.Backend.Interface.Server;
using LorleRix.Backend.Interface.Server.Feature;
using LorleRix.Backend.Interface.Server.Provider;
using LorleRix.Backend.Rest.Common.RestCall;
using LorleRix.Backend.Rest.Common.Util;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using Xunit;

namespace DorvaLin.Tests
{
    public class BackendInterfaceTests
    {
        [Fact]
        public void LoginCallGoesUnderTheInterfaceVersionWithItsQueryAndHeaders()
        {
            // The device id "tab 7" has its space percent-encoded as %20 in the query. The
            // relative URL starts at the interface version; the service path is added later by the
            // executor, as the loopback tests show.
            var request = new LoginRestCall("tab 7").CreateHttpRequest();

            Assert.Equal("v6.0/checklogin?deviceid=tab%207", request.RelativeUrl);
            Assert.Equal(HttpMethod.Get, request.Method);
            Assert.Equal("application/json", request.Headers["Accept"]);
            Assert.True(request.UseAuthentication);
        }

        [Fact]
        public void QueryFlagIsSentOnlyWhileItsPropertyIsTrue()
        {
            var call = new GetSchemaRestCall("ADDRESS");
            Assert.Equal("v6.0/type/ADDRESS/schema", call.CreateHttpRequest().RelativeUrl);

            // The same call object builds a new request each time, so setting the flag after the
            // first build changes only later requests. The flag is a bare query key with no value.
            call.IncludeTreeSuggests = true;
            Assert.Equal("v6.0/type/ADDRESS/schema?include-treesuggests", call.CreateHttpRequest().RelativeUrl);
        }

        [Fact]
        public async Task ImageCallAsksOnlyForAChangedImageAndReadsItWithItsETag()
        {
            using (var server = new LoopbackServer(context =>
            {
                // The server sends a weak ETag, W/"42". The test expects the response entity to
                // hold just 42, with the W/ prefix and the quotes removed.
                context.Response.Headers["ETag"] = "W/\"42\"";
                var image = new byte[] { 1, 2, 3 };
                context.Response.OutputStream.Write(image, 0, image.Length);
            }))
            {
                var guid = new GUID("0F1E2D3C4B5A69788796A5B4C3D2E1F0");
                // The If-None-Match value is given unquoted as 41 and expected on the wire as
                // "41".
                var call = new GwGetUserImageRestCall(guid, maxWidth: 64) { IfNoneMatchEtag = "41" };

                var response = await server.CreateExecutor("anna", "pw").ExecuteAsync(call);

                // The executor adds the /genesisrest.svc/ prefix to the call's relative URL. The
                // width limit travels as the Max-width query key.
                Assert.Equal("/genesisrest.svc/v6.0/type/address/" + guid + "/image?Max-width=64", server.PathAndQuery);
                Assert.Equal("\"41\"", server.Headers["If-None-Match"]);
                Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("anna:pw")), server.Headers["Authorization"]);
                // This is not a login call, so the product key header holds the general key alone,
                // with no app version after it.
                Assert.Equal("GENERAL", server.Headers[XrmRestCallExecutor.HeaderProductKey]);
                Assert.Equal("42", response.Entity.ETag);
                var content = new MemoryStream();
                response.Entity.Stream.CopyTo(content);
                Assert.Equal(new byte[] { 1, 2, 3 }, content.ToArray());
            }
        }

        [Fact]
        public async Task ArchivedMailIsPostedAsItIsAndItsIdReadFromTheLocation()
        {
            using (var server = new LoopbackServer(context =>
            {
                context.Response.StatusCode = 201;
                context.Response.Headers["Location"] = "http://crm/v3.0/type/emailstore/7A6B5C4D3E2F10011001F2E3D4C5B6A7";
            }))
            {
                // The message body is a raw stream and is expected on the server byte for byte,
                // sent as message/rfc822.
                var call = new CreateEmailCall(new MemoryStream(Encoding.UTF8.GetBytes("Subject: hi")), ForeignEditPermission.Read);

                var response = await server.CreateExecutor("anna", "pw").ExecuteAsync(call);

                Assert.Equal("POST", server.Method);
                // The archive call uses interface version v3.0, not v6.0. The permission travels
                // as its integer enum value.
                Assert.Equal("/genesisrest.svc/v3.0/type/emailstore/file?foreign-edit-permission-restriction=" + (int)ForeignEditPermission.Read, server.PathAndQuery);
                Assert.Equal("message/rfc822", server.Headers["Content-Type"]);
                Assert.Equal("Subject: hi", server.Body);
                // The response body is empty, so the new id can only come from the last path
                // segment of the Location header, which is the value the test expects.
                Assert.Equal("7A6B5C4D3E2F10011001F2E3D4C5B6A7", (string)response.Entity);
            }
        }

        [Fact]
        public async Task LoginWithoutMobileAppsLicenceIsRefused()
        {
            using (var server = new LoopbackServer(context =>
            {
                context.Response.StatusCode = 401;
                context.Response.Headers["X-Auth-Failure-Reason"] = "invalid-licence";
            }))
            {
                await Assert.ThrowsAsync<NoMobileAppsLicenseException>(() => server.CreateExecutor("anna", "pw").ExecuteAsync(new LoginRestCall("d1")));

                Assert.Equal("/genesisrest.svc/v6.0/checklogin?deviceid=d1", server.PathAndQuery);
                // The login call sends the device's key with the app version.
                Assert.Equal("DEVICE;2.1", server.Headers[XrmRestCallExecutor.HeaderProductKey]);

                // An empty device key makes the login call fall back to the general key. The
                // version from AppInfo is still appended, giving "GENERAL;2.1".
                await Assert.ThrowsAsync<NoMobileAppsLicenseException>(() => server.CreateExecutor("anna", "pw", deviceProductKey: "").ExecuteAsync(new LoginRestCall("d1")));
                Assert.Equal("GENERAL;2.1", server.Headers[XrmRestCallExecutor.HeaderProductKey]);
            }
        }

        [Fact]
        public async Task DatabaseListIsAskedForWithoutCredentials()
        {
            using (var server = new LoopbackServer(context =>
            {
                var body = Encoding.UTF8.GetBytes("[{\"Name\":\"CRM\",\"IsDefault\":true}]");
                context.Response.OutputStream.Write(body, 0, body.Length);
            }))
            {
                // The executor is built with credentials, yet the database list request must carry
                // no Authorization header.
                var response = await server.CreateExecutor("anna", "pw").ExecuteAsync(new GetDatabasesCall());

                Assert.Equal("/genesisrest.svc/v6.0/databases", server.PathAndQuery);
                Assert.Null(server.Headers["Authorization"]);
                Assert.Equal("CRM", Assert.Single(response.Entity).Name);
            }
        }

        [Fact]
        public async Task UnreachableServerGivesNoConnectionAndIsReported()
        {
            var reachability = new ReachabilityRecorder();
            // FreePort returns a port nothing listens on afterwards, so the connection is refused.
            var loginData = new VelreRa.Http.LoginData(new GwWebService { Host = "localhost", Port = LoopbackServer.FreePort() }, new Credentials { UserName = "anna" });
            // The HTTP executor is used here without the REST layer on top. It must itself turn
            // the refused connection into NoConnectionException and tell the observer.
            var executor = new ModernHttpExecutor(loginData, null, reachability);

            await Assert.ThrowsAsync<NoConnectionException>(() => executor.ExecuteAsync(new LoginRestCall("d1").CreateHttpRequest()));
            Assert.True(reachability.Unreachable);
        }

        [Fact]
        public void FilterTextKeepsGroupingQuotesStringsAndWritesDatesInUtc()
        {
            var filter = new LogicFilter(LogicFilterType.And,
                new StringComparisonFilter((FieldName)"NAME", ComparisonOperator.Equal, "O'Brien"),
                new LogicFilter(LogicFilterType.Or,
                    new StringComparisonFilter((FieldName)"TOWN", ComparisonOperator.Like, "Ber%"),
                    new DateTimeComparisonFilter((FieldName)"FOUNDED", ComparisonOperator.LessThan, new DateTime(2024, 3, 5, 16, 30, 0, DateTimeKind.Utc))));

            var text = new FilterStringBuilder().Build(filter, null, (ObjectTypeName)"ADDRESS");

            // Each comparison is wrapped in parentheses, so the nested OR keeps its grouping
            // inside the AND. The apostrophe in a string value is doubled. A UTC date is written
            // in ISO 8601 form with a Z suffix and no quotes.
            Assert.Equal("(NAME = 'O''Brien') AND ((TOWN LIKE 'Ber%') OR (FOUNDED < 2024-03-05T16:30:00Z))", text);
        }

        [Fact]
        public void FilterTextKeepsTheValueOfANotLikeOrNullComparison()
        {
            var builder = new FilterStringBuilder();

            // NOT_LIKE_OR_NULL keeps its value, written as a quoted string.
            Assert.Equal("TOWN NOT_LIKE_OR_NULL 'Ber%'", builder.Build(new StringComparisonFilter((FieldName)"TOWN", ComparisonOperator.NotLikeOrNull, "Ber%"), null, (ObjectTypeName)"ADDRESS"));
            // IsNullOrEmpty has no value, so the fixed keyword NULL_OR_EMPTY takes the place of
            // one.
            Assert.Equal("TOWN = NULL_OR_EMPTY", builder.Build(new NullComparisonFilter((FieldName)"TOWN", ComparisonOperator.IsNullOrEmpty), null, (ObjectTypeName)"ADDRESS"));
        }

        [Fact]
        public void DateLiteralBecomesAWholeDayRangeInServerTime()
        {
            var query = new Query { Filter = new DateTimeLiteralComparisonFilter((FieldName)"START", ComparisonOperator.Equal, DateTimeLiteral.Tomorrow) };

            // Tomorrow becomes a half-open one-day range in device time, and each bound is then
            // shifted by ServerHourAhead. If today starts at midnight on day D, the range runs
            // from D+1 at 01:00 inclusive to D+2 at 01:00 exclusive.
            var processed = new OpenQueryModifierService(new ServerHourAhead()).Process(query, new List<string>(), (ObjectTypeName)"APPOINTMENT");

            var range = Assert.IsType<LogicFilter>(processed.Filter);
            Assert.Equal(LogicFilterType.And, range.LogicType);
            // The bounds are read in order: the lower bound first, then the upper.
            var bounds = range.SubFilters.Cast<DateTimeComparisonFilter>().ToList();
            Assert.Equal(ComparisonOperator.GreaterThanOrEqual, bounds[0].Operator);
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(1), bounds[0].Value);
            Assert.Equal(ComparisonOperator.LessThan, bounds[1].Operator);
            Assert.Equal(DateTime.Today.AddDays(2).AddHours(1), bounds[1].Value);
            // The caller's query keeps its literal.
            Assert.IsType<DateTimeLiteralComparisonFilter>(query.Filter);
        }

        [Fact]
        public void ServerFeatureFollowsServerTypeAndVersion()
        {
            var serverTypeProvider = new ServerTypeProvider { ServerType = ServerType.Gw };
            var session = new Session { ServerVersion = new ServerVersionInformation(19, 2, 1) };
            // No new feature set is built after this, so the later asserts prove that the set
            // reads the provider and session again each time IsAvailable is asked.
            var features = new ServerFeatureSet(serverTypeProvider, session);

            Assert.True(features.PropertyLoading.IsAvailable);
            // 19.2.1 on holds for major version 19 only; version 20 needs 20.1.1.
            session.ServerVersion = new ServerVersionInformation(20, 0, 5);
            Assert.False(features.PropertyLoading.IsAvailable);
            session.ServerVersion = new ServerVersionInformation(20, 1, 1);
            Assert.True(features.PropertyLoading.IsAvailable);
            // Available where the feature it requires is: multiple link roles come with Open 4.7.
            Assert.False(features.MultipleLinkRolesInMetadata.IsAvailable);

            serverTypeProvider.ServerType = ServerType.Open;
            session.ServerVersion = new ServerVersionInformation(4, 7, 0);
            Assert.True(features.MultipleLinkRolesInMetadata.IsAvailable);
            // PropertyLoading is not available on this Open server, even though the same session
            // version makes the other feature available.
            Assert.False(features.PropertyLoading.IsAvailable);
        }

        [Theory]
        [InlineData(HttpStatusCode.NotModified, typeof(NotModifiedException))]
        [InlineData(HttpStatusCode.BadRequest, typeof(BadRequestException))]
        [InlineData(HttpStatusCode.Unauthorized, typeof(UnauthenticatedException))]
        [InlineData(HttpStatusCode.Forbidden, typeof(ForbiddenException))]
        [InlineData(HttpStatusCode.NotFound, typeof(NotFoundException))]
        [InlineData(HttpStatusCode.PreconditionFailed, typeof(IncorrectETagException))]
        [InlineData(HttpStatusCode.RequestEntityTooLarge, typeof(RequestEntityTooLargeException))]
        [InlineData(HttpStatusCode.UnsupportedMediaType, typeof(UnsupportedMediaTypeException))]
        [InlineData(HttpStatusCode.BadGateway, typeof(InternalServerErrorException))]
        [InlineData(HttpStatusCode.Conflict, typeof(UnknownBackendException))]
        public async Task ErrorStatusBecomesItsException(HttpStatusCode statusCode, Type exceptionType)
        {
            // The response has no body, so the exception type can only come from the status code.
            // BadGateway maps to the internal server error type, and an unlisted status such as
            // Conflict maps to the unknown type.
            var exception = await BackendExceptionWrapper.CreateNotSuccessException(new HttpResponseMessage(statusCode));

            Assert.IsType(exceptionType, exception);
        }

        [Fact]
        public async Task UnauthorizedAnswerTellsAMissingLicenceAndTooManyAttemptsApart()
        {
            // All three answers are 401. Only the X-Auth-Failure-Reason header tells them apart,
            // and an unknown reason falls back to UnauthenticatedException.
            Assert.IsType<NoMobileAppsLicenseException>(await BackendExceptionWrapper.CreateNotSuccessException(Unauthorized("invalid-licence")));
            Assert.IsType<TooManyFailedLoginAttemptsException>(await BackendExceptionWrapper.CreateNotSuccessException(Unauthorized("too-many-login-attempts")));
            Assert.IsType<UnauthenticatedException>(await BackendExceptionWrapper.CreateNotSuccessException(Unauthorized("something-else")));
        }

        [Fact]
        public async Task InternalServerErrorReadsTheExceptionCodeOrTheValidationError()
        {
            // With an element whose id is exceptionCode in the HTML body, that element's text
            // becomes ExceptionCode.
            var withCode = (InternalServerErrorException)await BackendExceptionWrapper.CreateNotSuccessException(
                ServerError("<html><div id=\"exceptionCode\">LOCKED_RECORD</div><div id=\"message\">x</div></html>"));
            Assert.Equal("LOCKED_RECORD", withCode.ExceptionCode);

            // Without an exceptionCode element, ExceptionCode stays null and the text of the
            // message element becomes Message. The text after "VALIDATION_ERROR[NAME]: " becomes
            // ErrorMessageToDisplay, in this case "Name required".
            var withValidation = (InternalServerErrorException)await BackendExceptionWrapper.CreateNotSuccessException(
                ServerError("<div id=\"message\">Save failed VALIDATION_ERROR[NAME]: Name required</div>"));
            Assert.Null(withValidation.ExceptionCode);
            Assert.Equal("Save failed VALIDATION_ERROR[NAME]: Name required", withValidation.Message);
            Assert.Equal("Name required", withValidation.ErrorMessageToDisplay);
        }

        [Fact]
        public void TransportFailuresAreWrappedByKind()
        {
            // WrapException maps each transport failure by its exception type. An unmatched type,
            // such as InvalidOperationException, becomes UnknownBackendException.
            Assert.IsType<RequestCanceledException>(BackendExceptionWrapper.WrapException(new TaskCanceledException()));
            Assert.IsType<InvalidServerDataException>(BackendExceptionWrapper.WrapException(new FormatException()));
            Assert.IsType<NoConnectionException>(BackendExceptionWrapper.WrapException(new HttpRequestException()));
            Assert.IsType<NotFoundException>(BackendExceptionWrapper.WrapException(new FileNotFoundException()));
            Assert.IsType<UnknownBackendException>(BackendExceptionWrapper.WrapException(new InvalidOperationException()));
        }

        /// <summary>
        /// The header goes on the response's own headers, not on content headers, since the
        /// response has no content.
        /// </summary>
        private static HttpResponseMessage Unauthorized(string failureReason)
        {
            var response = new HttpResponseMessage(HttpStatusCode.Unauthorized);
            response.Headers.Add("X-Auth-Failure-Reason", failureReason);
            return response;
        }

        private static HttpResponseMessage ServerError(string body)
        {
            return new HttpResponseMessage(HttpStatusCode.InternalServerError) { Content = new StringContent(body) };
        }

        /// <summary>
        /// Keeps only the last report, so Unreachable shows what the executor reported most
        /// recently.
        /// </summary>
        private class ReachabilityRecorder : IServerReachabilityObserver
        {
            public bool Unreachable { get; private set; }

            public void ServerIsReachable()
            {
                Unreachable = false;
            }

            public void ServerIsUnreachable()
            {
                Unreachable = true;
            }
        }

        /// <summary>
        /// A server whose clock is one hour ahead of the device.
        /// </summary>
        private class ServerHourAhead : IServerDateTimeConverter
        {
            /// <summary>
            /// A null time passes through as null because of the ?. operator. All four conversions
            /// shift by the same hour, so results do not depend on which overload the service
            /// calls.
            /// </summary>
            public DateTime? ConvertToServerDateTime(ObjectTypeName objectTypeName, FieldName fieldName, DateTime? dateTime) => dateTime?.AddHours(1);

            public DateTime? ConvertToServerDateTime(DateTimeFormatOption? dateTimeFormatOption, DateTime? dateTime) => dateTime?.AddHours(1);

            public DateTime? ConvertFromServerDateTime(ObjectTypeName objectTypeName, FieldName fieldName, DateTime? serverDateTime) => serverDateTime?.AddHours(-1);

            public DateTime? ConvertFromServerDateTime(DateTimeFormatOption? dateTimeFormatOption, DateTime? serverDateTime) => serverDateTime?.AddHours(-1);
        }

        /// <summary>
        /// Settable so the test can switch the server type after the feature set holds this object.
        /// </summary>
        private class ServerTypeProvider : IServerTypeProvider
        {
            public ServerType ServerType { get; set; }
        }

        /// <summary>
        /// A mutable session lets the test change the server version under a feature set that
        /// already exists. Settings is null because the feature checks here do not need it.
        /// </summary>
        private class Session : ISession
        {
            public CurrentUserObject CurrentUser { get; set; }

            public ILoginData LoginData { get; set; }

            public ServerVersionInformation ServerVersion { get; set; }

            public ISessionSettings Settings => null;
        }

        /// <summary>
        /// The general key and the device key are set separately so the login tests can empty the
        /// device key alone.
        /// </summary>
        private class ProductKeys : IProductKeyProvider
        {
            public string GeneralProductKey { get; set; }

            public string DeviceSpecificProductKey { get; set; }
        }

        /// <summary>
        /// This version is what the login call appends after the product key, as in "DEVICE;2.1".
        /// </summary>
        private class AppInfo : IAppInfoProvider
        {
            public string Version => "2.1";
        }

        /// <summary>
        /// An HTTP server on a free local port that answers each request with the given handler
        /// and keeps what it received last.
        /// </summary>
        private sealed class LoopbackServer : IDisposable
        {
            /// <summary>
            /// Only HTTP requests to the localhost prefix on _port reach this listener.
            /// </summary>
            private readonly HttpListener _listener = new HttpListener();
            private readonly Action<HttpListenerContext> _answer;
            private readonly int _port;

            public string Method { get; private set; }
            public string PathAndQuery { get; private set; }
            public WebHeaderCollection Headers { get; private set; }
            /// <summary>
            /// Method, PathAndQuery, Headers and Body are overwritten on every request, so they
            /// describe only the last one received.
            /// </summary>
            public string Body { get; private set; }

            public LoopbackServer(Action<HttpListenerContext> answer)
            {
                _answer = answer;
                _port = FreePort();
                _listener.Prefixes.Add("http://localhost:" + _port + "/");
                _listener.Start();
                // The listener is already started, so a request sent before ServeAsync first waits
                // is queued rather than refused. The task is not awaited; Dispose ends it.
                Task.Run(ServeAsync);
            }

            /// <summary>
            /// The executor chain as the app registers it: REST executor over the HTTP executor.
            /// </summary>
            public IRestCallExecutor CreateExecutor(string userName, string password, string deviceProductKey = "DEVICE")
            {
                // The executor is pointed at this server's own port, with the given user name and
                // password.
                var loginData = new VelreRa.Http.LoginData(new GwWebService { Host = "localhost", Port = _port },
                    new Credentials { UserName = userName, Password = password });
                var productKeys = new ProductKeys { GeneralProductKey = "GENERAL", DeviceSpecificProductKey = deviceProductKey };
                // ModernHttpExecutorFactory gets its own recorder here, so reachability reports
                // from these executors are not checked by the tests that use this server.
                var factory = new XrmRestCallExecutorFactory(new ModernHttpExecutorFactory(null, new ReachabilityRecorder()), productKeys, new AppInfo());
                return factory.Create(loginData);
            }

            private async Task ServeAsync()
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        // Once Dispose has closed the listener, waiting for a request fails; the
                        // catch then ends the loop.
                        context = await _listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    Method = context.Request.HttpMethod;
                    PathAndQuery = context.Request.Url.PathAndQuery;
                    // The request headers are copied into a new collection so they stay readable
                    // after the response has been closed.
                    Headers = new WebHeaderCollection { context.Request.Headers };
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        Body = reader.ReadToEnd();
                    }

                    // The handler runs only after the request is stored, and the response is
                    // closed only after the handler. The client's await therefore ends after the
                    // properties hold this request.
                    _answer(context);
                    context.Response.Close();
                }
            }

            public static int FreePort()
            {
                // Binding to port 0 lets the operating system choose a free port. Stopping the
                // listener releases the port for the caller.
                var tcpListener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                tcpListener.Start();
                var port = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
                tcpListener.Stop();
                return port;
            }

            public void Dispose()
            {
                // Closing the listener makes the pending GetContextAsync in ServeAsync fail, which
                // ends the serving loop.
                _listener.Close();
            }
        }
    }
}
