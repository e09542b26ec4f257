using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Cryptography;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security;
using DorvaLin.Core.Framework.Common.Web.Security;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Interop.Iteration;
using DorvaLin.Core.Framework.Scripting.ScriptedField;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The web server of DorvaLin.Core.Framework: a raw HTTP request goes through the request
    /// parser, the root router, the sessions router and a session's dynamic routes to a handler,
    /// and the response comes back through the response writer.
    /// </summary>
    public class FrameworkWebServerRoutingTests
    {
        private static readonly WebCredentials Credentials = new WebCredentials("user", "secret");

        private sealed class Security : IWebServerSecurity
        {
            public bool TlsEnabled => false;
            public ICrossCertificateWithPrivateKey ServerCertificate => null;
            public ICrossCertificateWithPrivateKey ClientCertificate => null;
            public WebCredentials Credentials { get; set; }
            public Task<System.IO.Stream> GetSecureClientStreamAsync(System.IO.Stream clientStream) => Task.FromResult(clientStream);
        }

        /// <summary>
        /// Stands in for the TCP listener: it keeps the server's client callback so the test can hand
        /// it a request.
        /// </summary>
        private sealed class Listener : IWebServerListenerFactory, IWebServerListener
        {
            public WebServerHandleClientDelegate HandleClient { get; private set; }
            public Uri BaseUri { get; } = new Uri("http://localhost:8123/");
            public IWebServerSecurity Security { get; } = new Security { Credentials = FrameworkWebServerRoutingTests.Credentials };

            public IWebServerListener Create(WebServerHandleClientDelegate handleClientDelegate)
            {
                HandleClient = handleClientDelegate;
                return this;
            }

            public Task StartAsync() => Task.CompletedTask;

            public void Stop()
            {
            }
        }

        private sealed class RequestStream : IWebRequestStream
        {
            private readonly byte[] _bytes;
            private int _position;

            public RequestStream(string text)
            {
                _bytes = Encoding.ASCII.GetBytes(text);
            }

            public Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            {
                var read = Math.Min(count, _bytes.Length - _position);
                Array.Copy(_bytes, _position, buffer, offset, read);
                _position += read;
                return Task.FromResult(read);
            }

            public void Dispose()
            {
            }
        }

        private sealed class ResponseStream : IWebResponseStream
        {
            public List<string> Lines { get; } = new List<string>();

            public Task WriteLinesAsync(IEnumerable<string> lines)
            {
                Lines.AddRange(lines);
                return Task.CompletedTask;
            }

            public Task WriteAsync(byte[] buffer, int offset, int count) => Task.CompletedTask;

            public void Dispose()
            {
            }
        }

        private sealed class RecordingHandler : IWebRequestHandler
        {
            public List<string> HandledPaths { get; } = new List<string>();

            public Task<IWebResponse> HandleAsync(IWebRequest request, WebPath relevantPath)
            {
                HandledPaths.Add(relevantPath.ToString());
                return Task.FromResult(WebResponse.CreateSuccess());
            }
        }

        private static async Task<(WebServer server, Listener listener)> StartServerAsync()
        {
            var listener = new Listener();
            var server = new WebServer(listener, new WebServerRouterFactory(), new WebRequestParser(), new WebResponseWriter());
            await server.StartAsync();
            return (server, listener);
        }

        private static async Task<string> SendAsync(Listener listener, string path, string authorization)
        {
            var request = $"GET {path} HTTP/1.1\r\nHost: localhost\r\n"
                          + (authorization != null ? $"Authorization: {authorization}\r\n" : string.Empty)
                          + "\r\n";
            var response = new ResponseStream();
            await listener.HandleClient(new RequestStream(request), response);
            return response.Lines.First();
        }

        [Fact]
        public async Task RequestToSessionRouteReachesItsHandlerWithThePathBelowTheRoute()
        {
            var (server, listener) = await StartServerAsync();
            var session = server.Router.SessionsRouter.CreateSessionRouter();
            var handler = new RecordingHandler();
            session.RegisterHandler("GET", WebPath.FromRelativePath("app"), handler, WebDynamicRouteType.ExactAndSubPaths);
            var sessionPath = session.ComposeAbsoluteUri(WebPath.FromRelativePath("app/index.html")).AbsolutePath;

            var statusLine = await SendAsync(listener, sessionPath, Credentials.AuthorizationValue);

            Assert.Equal("HTTP/1.1 200 OK", statusLine);
            Assert.Equal(new[] { "index.html" }, handler.HandledPaths.Select(p => p.Trim('/')).ToArray());
        }

        [Fact]
        public async Task RequestsWithoutCredentialsOrToUnknownTargetsAreRefused()
        {
            var (server, listener) = await StartServerAsync();
            var session = server.Router.SessionsRouter.CreateSessionRouter();
            var handler = new RecordingHandler();
            session.RegisterHandler("GET", WebPath.FromRelativePath("app"), handler, WebDynamicRouteType.ExactPath);
            var sessionPath = session.ComposeAbsoluteUri(WebPath.FromRelativePath("app")).AbsolutePath;

            Assert.StartsWith("HTTP/1.1 401", await SendAsync(listener, sessionPath, null));
            Assert.StartsWith("HTTP/1.1 403", await SendAsync(listener, "/sessions/unknown/app", Credentials.AuthorizationValue));
            Assert.StartsWith("HTTP/1.1 404", await SendAsync(listener, sessionPath + "/deeper", Credentials.AuthorizationValue));
            Assert.StartsWith("HTTP/1.1 204", await SendAsync(listener, "/favicon.ico", Credentials.AuthorizationValue));
            Assert.Empty(handler.HandledPaths);

            server.Router.SessionsRouter.RemoveSessionRouter(session);
            Assert.StartsWith("HTTP/1.1 403", await SendAsync(listener, sessionPath, Credentials.AuthorizationValue));
        }
    }

    /// <summary>
    /// The native side of the scripting interop: scripts see the members marked with the script
    /// attributes under their script names, iterate native collections through iterator objects,
    /// read undefined names from objects that answer them, and get serializable values back as
    /// objects of the same type.
    /// </summary>
    public class FrameworkScriptInteropTests
    {
        private static object Call(ScriptObjectBase scriptObject, string methodName, params object[] arguments)
        {
            var method = scriptObject.GetMethods().Single(m => m.Name == methodName);
            return scriptObject.InvokeMethod(method, arguments);
        }

        private static object Read(ScriptObjectBase scriptObject, string propertyName)
        {
            var property = scriptObject.GetProperties().Single(p => p.Name == propertyName);
            return scriptObject.GetPropertyValue(property);
        }

        [Fact]
        public void IteratorHandsOutTheItemsInOrderThenReportsDone()
        {
            var iterator = new ScriptIterator(new List<string> { "a", "b" }.GetEnumerator());

            var first = (ScriptIteratorItem) Call(iterator, "next");
            var second = (ScriptIteratorItem) Call(iterator, "next");
            var end = (ScriptIteratorItem) Call(iterator, "next");

            Assert.Equal(new object[] { "a", false }, new[] { Read(first, "value"), Read(first, "done") });
            Assert.Equal(new object[] { "b", false }, new[] { Read(second, "value"), Read(second, "done") });
            Assert.Equal(true, Read(end, "done"));
            Assert.Throws<ScriptMismatchedParameterCountException>(() => Call(iterator, "next", "unexpected"));
        }

        [Fact]
        public void EnumObjectAnswersNamesAndNumbersAndLeavesUnknownNamesUndefined()
        {
            var days = new EnumScriptObject<DayOfWeek>();

            Assert.True(days.HasUndefinedProperties);
            Assert.Equal(1, days.GetUndefinedPropertyValue("Monday"));
            Assert.Equal("Monday", days.GetUndefinedPropertyValue("1"));
            Assert.Same(ScriptValues.Undefined, days.GetUndefinedPropertyValue("Someday"));
        }

        [Fact]
        public void SerializedValueComesBackAsAnObjectOfItsTypeWithItsValues()
        {
            var original = new ScriptedUrlFieldConfiguration("https://example.org/", null);

            var copy = (ScriptedUrlFieldConfiguration) ScriptSerializableObject.Create(original.GetType(), original.Serialize());

            Assert.Equal("https://example.org/", copy.Url);
            Assert.Null(copy.DisplayValue);
        }
    }
}
