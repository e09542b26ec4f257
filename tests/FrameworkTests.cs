using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Cryptography;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security;
using DorvaLin.Core.Framework.Common.Web.Security;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Scripting.Data.Values;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Library;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;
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
        /// <summary>
        /// The listener's security holds these credentials. A test passes
        /// Credentials.AuthorizationValue to get past the check and leaves the header out to get a
        /// 401.
        /// </summary>
        private static readonly WebCredentials Credentials = new WebCredentials("user", "secret");

        /// <summary>
        /// No TLS: both certificates are null and the client stream comes back unchanged, so the
        /// server reads the plain ASCII request.
        /// </summary>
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
            /// <summary>
            /// Create sets this. SendAsync invokes it, so the server must have called Create before
            /// any request is sent.
            /// </summary>
            public WebServerHandleClientDelegate HandleClient { get; private set; }
            public Uri BaseUri { get; } = new Uri("http://localhost:8123/");
            public IWebServerSecurity Security { get; } = new Security { Credentials = FrameworkWebServerRoutingTests.Credentials };

            /// <summary>
            /// The factory and the listener are one object. Create keeps the server's delegate and
            /// returns this, so the test reaches the server's client callback through the listener
            /// it built.
            /// </summary>
            public IWebServerListener Create(WebServerHandleClientDelegate handleClientDelegate)
            {
                HandleClient = handleClientDelegate;
                return this;
            }

            /// <summary>
            /// No socket is opened. Requests arrive only when a test calls HandleClient.
            /// </summary>
            public Task StartAsync() => Task.CompletedTask;

            public void Stop()
            {
            }
        }

        private sealed class RequestStream : IWebRequestStream
        {
            /// <summary>
            /// The request is encoded as ASCII, so every character is one byte and _position counts
            /// bytes.
            /// </summary>
            private readonly byte[] _bytes;
            private readonly int _packetSize;
            private int _position;

            /// <summary>
            /// A read returns at most packetSize bytes, as a socket does when the request comes in
            /// several packets.
            /// </summary>
            public RequestStream(string text, int packetSize = int.MaxValue)
            {
                _bytes = Encoding.ASCII.GetBytes(text);
                _packetSize = packetSize;
            }

            public Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            {
                // A read takes the least of the caller's count, the packet size and the bytes
                // left. With packetSize 10, each read returns at most 10 bytes. Once every byte is
                // consumed it returns 0.
                var read = Math.Min(Math.Min(count, _packetSize), _bytes.Length - _position);
                Array.Copy(_bytes, _position, buffer, offset, read);
                _position += read;
                return Task.FromResult(read);
            }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Keeps only what is written through WriteLinesAsync and drops the bytes passed to
        /// WriteAsync, so the tests see the status line but no body.
        /// </summary>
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
            /// <summary>
            /// The path relative to the registered route, so a test can check both that the handler
            /// ran and which sub-path it was given.
            /// </summary>
            public List<string> HandledPaths { get; } = new List<string>();

            public Task<IWebResponse> HandleAsync(IWebRequest request, WebPath relevantPath)
            {
                HandledPaths.Add(relevantPath.ToString());
                return Task.FromResult(WebResponse.CreateSuccess());
            }
        }

        /// <summary>
        /// Wires the fake listener to the real router factory, request parser and response writer.
        /// The tests add session routes through server.Router after this returns.
        /// </summary>
        private static async Task<(WebServer server, Listener listener)> StartServerAsync()
        {
            var listener = new Listener();
            var server = new WebServer(listener, new WebServerRouterFactory(), new WebRequestParser(), new WebResponseWriter());
            await server.StartAsync();
            return (server, listener);
        }

        /// <summary>
        /// Builds a minimal GET request: request line, Host header, an Authorization header only
        /// when authorization is non-null, and the empty line that ends the headers. The first line
        /// written back is the status line.
        /// </summary>
        private static async Task<string> SendAsync(Listener listener, string path, string authorization, int packetSize = int.MaxValue)
        {
            var request = $"GET {path} HTTP/1.1\r\nHost: localhost\r\n"
                          + (authorization != null ? $"Authorization: {authorization}\r\n" : string.Empty)
                          + "\r\n";
            var response = new ResponseStream();
            await listener.HandleClient(new RequestStream(request, packetSize), response);
            return response.Lines.First();
        }

        [Fact]
        public async Task RequestToSessionRouteReachesItsHandlerWithThePathBelowTheRoute()
        {
            var (server, listener) = await StartServerAsync();
            var session = server.Router.SessionsRouter.CreateSessionRouter();
            var handler = new RecordingHandler();
            session.RegisterHandler("GET", WebPath.FromRelativePath("app"), handler, WebDynamicRouteType.ExactAndSubPaths);
            // ComposeAbsoluteUri turns the route-relative path into the session's absolute path,
            // which goes on the request line.
            var sessionPath = session.ComposeAbsoluteUri(WebPath.FromRelativePath("app/index.html")).AbsolutePath;

            // The handler is registered at "app" with ExactAndSubPaths, so app/index.html matches
            // and the handler gets "index.html" as its relevant path. Slashes are trimmed in the
            // assertion, so it holds with or without leading or trailing slashes.
            var statusLine = await SendAsync(listener, sessionPath, Credentials.AuthorizationValue);

            Assert.Equal("HTTP/1.1 200 OK", statusLine);
            Assert.Equal(new[] { "index.html" }, handler.HandledPaths.Select(p => p.Trim('/')).ToArray());
        }

        [Fact]
        public async Task RequestArrivingInSmallPacketsReachesItsHandler()
        {
            var (server, listener) = await StartServerAsync();
            var session = server.Router.SessionsRouter.CreateSessionRouter();
            var handler = new RecordingHandler();
            session.RegisterHandler("GET", WebPath.FromRelativePath("app"), handler, WebDynamicRouteType.ExactAndSubPaths);
            var sessionPath = session.ComposeAbsoluteUri(WebPath.FromRelativePath("app/index.html")).AbsolutePath;

            // With packetSize 10 the request line and headers arrive over many reads, so the
            // parser must assemble them before routing.
            var statusLine = await SendAsync(listener, sessionPath, Credentials.AuthorizationValue, packetSize: 10);

            Assert.Equal("HTTP/1.1 200 OK", statusLine);
            Assert.Equal(new[] { "index.html" }, handler.HandledPaths.Select(p => p.Trim('/')).ToArray());
        }

        /// <summary>
        /// The "+" stays in its segment, and the slash after "?" stays in the query instead of
        /// starting another segment.
        /// </summary>
        [Fact]
        public void RelativePathKeepsAPlusInItsSegmentAndASlashInItsQuery()
        {
            var path = WebPath.FromRelativePath("app/a+b.html?next=x/y");

            Assert.Equal(new[] { "app", "a+b.html" }, path.ToArray());
            Assert.Equal("next=x/y", path.Query);
        }

        /// <summary>
        /// Requests refused before any handler runs. A missing Authorization header gives 401. A
        /// session id no router knows gives 403. A path below an ExactPath route gives 404.
        /// /favicon.ico gets 204 without reaching the session.
        /// </summary>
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

            // Once its router is removed, the session's own path gets the same 403 as an unknown
            // session.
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
        /// <summary>
        /// Single throws when no method or more than one has that script name, so a renamed script
        /// member fails the test here rather than at the call.
        /// </summary>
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

        /// <summary>
        /// Each next returns an item with value and done. After the two strings, the third call
        /// gives done true. next takes no parameters, so passing one throws
        /// ScriptMismatchedParameterCountException.
        /// </summary>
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

        /// <summary>
        /// The enum object answers names it does not declare. A member name gives its number
        /// (Monday gives 1), a number as text gives the name ("1" gives "Monday"), and any other
        /// name gives the shared ScriptValues.Undefined instance, checked with Same.
        /// </summary>
        [Fact]
        public void EnumObjectAnswersNamesAndNumbersAndLeavesUnknownNamesUndefined()
        {
            var days = new EnumScriptObject<DayOfWeek>();

            Assert.True(days.HasUndefinedProperties);
            Assert.Equal(1, days.GetUndefinedPropertyValue("Monday"));
            Assert.Equal("Monday", days.GetUndefinedPropertyValue("1"));
            Assert.Same(ScriptValues.Undefined, days.GetUndefinedPropertyValue("Someday"));
        }

        /// <summary>
        /// Serialize, then Create with the runtime type, builds a new object. The URL comes back
        /// and the null display value stays null.
        /// </summary>
        [Fact]
        public void SerializedValueComesBackAsAnObjectOfItsTypeWithItsValues()
        {
            var original = new ScriptedUrlFieldConfiguration("https://example.org/", null);

            var copy = (ScriptedUrlFieldConfiguration) ScriptSerializableObject.Create(original.GetType(), original.Serialize());

            Assert.Equal("https://example.org/", copy.Url);
            Assert.Null(copy.DisplayValue);
        }
    }

    /// <summary>
    /// A command handler as the framework runs it: CanExecute asks IsExecutable with the source
    /// form and widget of its execution context, ExecuteAsync runs Execute on them, and a typed
    /// handler falls back to its default parameters when it is handed parameters of another type.
    /// </summary>
    public class FrameworkCommandHandlerTests
    {
        private sealed class ButtonWidget : WidgetViewModel
        {
            public bool Enabled { get; set; }
        }

        /// <summary>
        /// SourceForm is always null. TryGetSourceObject casts the widget, so it returns false when
        /// no widget is set or the widget is of another type.
        /// </summary>
        private sealed class Context : ICommandExecutionContext
        {
            public IFormViewModel SourceForm => null;

            public WidgetViewModel SourceWidget { get; set; }

            public bool TryGetSourceObject<TSourceObject>(out TSourceObject sourceObject) where TSourceObject : class
            {
                sourceObject = SourceWidget as TSourceObject;
                return sourceObject != null;
            }
        }

        private sealed class PageParameters : CommandParameters
        {
            public int Page { get; set; }
        }

        private sealed class OtherParameters : CommandParameters
        {
        }

        /// <summary>
        /// Executable only for a ButtonWidget whose Enabled is true. A null widget or another
        /// widget type makes the ?. result null, which is not equal to true. Execute only records
        /// the widget. The default parameters carry Page 1.
        /// </summary>
        private sealed class OpenPageHandler : CommandHandler<PageParameters>
        {
            public List<WidgetViewModel> ExecutedOn { get; } = new List<WidgetViewModel>();

            protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
            {
                return (sourceWidget as ButtonWidget)?.Enabled == true;
            }

            protected override void Execute(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
            {
                ExecutedOn.Add(sourceWidget);
            }

            protected override PageParameters CreateDefaultParameters()
            {
                return new PageParameters { Page = 1 };
            }
        }

        [Fact]
        public async Task HandlerIsExecutableOnlyForItsWidgetStateAndExecutesOnTheContextsWidget()
        {
            var widget = new ButtonWidget();
            var handler = new OpenPageHandler();
            // The handler receives its widget and parameters through SetState before CanExecute or
            // ExecuteAsync is called.
            handler.SetState(new Context { SourceWidget = widget }, new PageParameters { Page = 3 });

            // CanExecute reads the widget each time it is called, so the same handler goes from
            // NotExecutable to Executable once Enabled is set.
            Assert.Equal(CommandCanExecuteState.NotExecutable, handler.CanExecute());
            widget.Enabled = true;
            Assert.Equal(CommandCanExecuteState.Executable, handler.CanExecute());

            var result = await handler.ExecuteAsync();

            // Execute returns nothing, so the result state is Unknown. Execute ran once on the
            // context's widget. The PageParameters given (Page 3) were kept because they have the
            // handler's type.
            Assert.Equal(CommandResultState.Unknown, result.State);
            Assert.Same(widget, Assert.Single(handler.ExecutedOn));
            Assert.Equal(3, handler.Parameters.Page);
        }

        [Fact]
        public void ParametersOfAnotherTypeAreReplacedByTheHandlersDefaults()
        {
            var handler = new OpenPageHandler();

            // OtherParameters is not PageParameters, so the handler keeps its defaults (Page 1).
            // The empty context has no widget, so it is not executable.
            handler.SetState(new Context(), new OtherParameters());

            Assert.Equal(1, handler.Parameters.Page);
            Assert.Equal(CommandCanExecuteState.NotExecutable, handler.CanExecute());
        }
    }

    /// <summary>
    /// Script values reaching the framework: arguments of a script object method are converted
    /// to the method's parameter types, and a value a script writes into a field is converted to
    /// the field's type.
    /// </summary>
    public class FrameworkScriptValueTests
    {
        /// <summary>
        /// Records the value SetValue receives after conversion. FieldType decides the target type.
        /// </summary>
        private sealed class RecordingSetter : ScriptCoreValueSetter
        {
            private readonly FieldType _fieldType;

            public RecordingSetter(FieldType fieldType)
            {
                _fieldType = fieldType;
            }

            /// <summary>
            /// Starts as "nothing", so a test can tell a written null apart from no write at all.
            /// </summary>
            public object Written { get; private set; } = "nothing";

            protected override FieldType FieldType => _fieldType;

            protected override void SetValue<T>(T value)
            {
                Written = value;
            }
        }

        /// <summary>
        /// A fresh setter for each call, so each result comes from one conversion.
        /// </summary>
        private static object Write(FieldType fieldType, object scriptValue)
        {
            var setter = new RecordingSetter(fieldType);
            setter.SetObjectValue(scriptValue);
            return setter.Written;
        }

        [Fact]
        public void DatesBetweenCountsDaysByClockTimeAndCalendarDaysByDate()
        {
            var dates = new DatesScriptObject();
            var between = dates.GetMethods().Single(m => m.Name == "between");
            // The unit goes in as a number, the enum's value cast to double, not as the enum
            // itself.
            var days = (double) (int) DatesScriptObject.Unit.DAYS;
            var calendarDays = (double) (int) DatesScriptObject.Unit.CALENDAR_DAYS;

            // DAYS counts whole 24-hour spans. From 1 March 10:00 to 3 March 9:00 is 47 hours,
            // which is one full day.
            var clockDays = dates.InvokeMethod(between, new object[]
            {
                new ScriptValues.DateValue(new DateTime(2026, 3, 1, 10, 0, 0)), new ScriptValues.DateValue(new DateTime(2026, 3, 3, 9, 0, 0)), days
            });
            // CALENDAR_DAYS counts date changes. From 23:00 to 01:00 next day is two hours but
            // crosses one midnight, so 1.
            var overMidnight = dates.InvokeMethod(between, new object[]
            {
                new ScriptValues.DateValue(new DateTime(2026, 3, 1, 23, 0, 0)), new ScriptValues.DateValue(new DateTime(2026, 3, 2, 1, 0, 0)), calendarDays
            });

            // Both results come back as long.
            Assert.Equal(1L, clockDays);
            Assert.Equal(1L, overMidnight);
        }

        [Fact]
        public void ScriptValuesAreWrittenInTheFieldsType()
        {
            // Each value is converted to the field's type. Double 4.0 becomes int 4, "12" becomes
            // long 12, a big number becomes decimal 2.5, and true becomes lower-case "true". The
            // 32-hex-digit text becomes a GUID. An invalid date and Undefined become null. A Bytes
            // field receives no write, so Written stays "nothing".
            Assert.Equal((int?) 4, Write(FieldType.Int, 4.0));
            Assert.Equal((long?) 12, Write(FieldType.Long, "12"));
            Assert.Equal((decimal?) 2.5m, Write(FieldType.Currency, new ScriptValues.BigNumberValue(2.5m)));
            Assert.Equal("true", Write(FieldType.String, true));
            Assert.Equal(new GUID("0123456789ABCDEF0123456789ABCDEF"), Write(FieldType.Gguid, "0123456789ABCDEF0123456789ABCDEF"));
            Assert.Null(Write(FieldType.DateTime, ScriptValues.DateValue.Invalid));
            Assert.Null(Write(FieldType.Boolean, ScriptValues.Undefined));
            Assert.Equal("nothing", Write(FieldType.Bytes, "ignored"));
        }
    }
}
