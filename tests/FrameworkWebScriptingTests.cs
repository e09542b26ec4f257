/*
 * Covers two paths. A form script runs through ScriptFactory with one global library and a
 * temporary variable. The script reads two fields of a native record, calls the library function,
 * writes the result back and returns it, and a later run in the same context sees the library but
 * not the variable. WebAppApi.Fetch is given a host and backend sessions that record requests.
 * Fetch is refused until the host grants the REST capability. It then sends the request under the
 * REST session's path, and an HTTP error status becomes the response status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.WebApp;
using DorvaLin.Core.Framework.WebApp.Activation;
using DorvaLin.Core.Framework.WebApp.Api;
using DorvaLin.Core.Framework.WebApp.Context;
using DorvaLin.Core.Framework.WebApp.Rest;
using DorvaLin.Core.Framework.WebApp.State;
using LorleRix.Backend.Http;
using LorleRix.Backend.Http.Exceptions;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Session;
using LorleRix.Backend.Session.Metadata;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Library;
using DorvaLin.Scripting;
using Xunit;

namespace DorvaLin.Tests
{
    public class FrameworkWebScriptingTests
    {
        /// <summary>
        /// Supplies one global library defining lineTotal, so every script in a context can call it
        /// without defining it.
        /// </summary>
        private sealed class LibraryRepository : IGlobalScriptLibraryRepository
        {
            public Task InitializeAsync() => Task.CompletedTask;

            public IEnumerable<GlobalScriptLibrary> Libraries { get; } = new[]
            {
                new GlobalScriptLibrary("pricing.js", "function lineTotal(price, quantity) { return price * quantity; }")
            };
        }

        /// <summary>
        /// A form record as scripts see it: field values read and written by name.
        /// </summary>
        private sealed class FormRecord : ScriptObjectBase
        {
            /// <summary>
            /// Backs all three script methods. The indexer throws KeyNotFoundException for a name
            /// that was never set.
            /// </summary>
            public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

            [ScriptObjectMethod("getValue")]
            public object GetValue(string fieldName) => Values[fieldName];

            [ScriptObjectMethod("setValue")]
            public void SetValue(string fieldName, object value) => Values[fieldName] = value;

            /// <summary>
            /// Returns a Task that finishes after a 20 ms delay, so this script method completes
            /// asynchronously.
            /// </summary>
            [ScriptObjectMethod("loadValue")]
            public async Task<object> LoadValueAsync(string fieldName)
            {
                await Task.Delay(20);
                return Values[fieldName];
            }
        }

        [Fact]
        public async Task FormScript_ThroughScriptFactory_ReadsAFieldAndSetsAnotherThenLeavesNoGlobalsBehind()
        {
            // Only the library repository and a DefinitionRepository built from nulls are given.
            // Every other dependency is null.
            var factory = new ScriptFactory(null, null, null, new LibraryRepository(), null, new DefinitionRepository(null, null, null, null, null, null), null);
            using var context = factory.CreateScriptContext("sales");
            var record = new FormRecord();
            record.Values["price"] = 12.5;
            record.Values["quantity"] = 4;
            var options = new ScriptExecutionOptions();
            // Set under the name "record", the variable is read by the script as $record. It
            // belongs to the run these options go to.
            options.SetTemporaryGlobalVariable("record", record);

            // With price 12.5 and quantity 4, lineTotal returns 50. setValue stores it as "total",
            // and the last expression, getValue('total'), is the value Evaluate<double> yields.
            var total = await context.CreateScriptInstance(
                    "$record.setValue('total', lineTotal($record.getValue('price'), $record.getValue('quantity'))); $record.getValue('total');")
                .Evaluate<double>(options).GetAsync();

            Assert.Equal(50.0, total);
            Assert.Equal(50.0, record.Values["total"]);
            // The record was a variable of that run only; the global library stays.
            Assert.Equal("undefined function", await context.CreateScriptInstance("typeof $record + ' ' + typeof lineTotal").Evaluate<string>().GetAsync());
        }
    }

    /// <summary>
    /// A web app's fetch goes to the server's REST API in the user's session, only when its host grants the REST
    /// capability, and an error status comes back to the page as the response status.
    /// </summary>
    public class FrameworkWebAppFetchTests
    {
        /// <summary>
        /// Only Capabilities affects the test. Every other member is null or does nothing, and the
        /// events drop any handler added.
        /// </summary>
        private sealed class Host : IWebAppHost
        {
            public WebAppCapabilities Capabilities { get; set; }
            public string InAppId => "sales";
            public string ProductKey => null;
            public string ParentUrl => null;
            public IWebAppSerializedApi WebAppApi => null;
            public IWebAppContext Context => null;
            public IWebAppState State => null;
            public void ExecuteJavaScript(string javaScriptSource) { }
            public Uri ComposeHostedUri(string path) => null;
            public void OnWebAppUrlChange(string url) { }
            public void RequestResize(double width, double height) { }
            public event WebAppHostActivationChangedEventHandler ActivationChanged { add { } remove { } }
            public event EventHandler Unloaded { add { } remove { } }
        }

        /// <summary>
        /// Path "rest/" is the prefix the fetched path gets. ExecuteAsync throws, so the fetch has
        /// to reach the server through the HTTP session.
        /// </summary>
        private sealed class Rest : IRestSession
        {
            public Task<TRestResponse> ExecuteAsync<TRestResponse>(RestCallBase<TRestResponse> restCall, CancellationToken? cancellationToken = null) => throw new NotSupportedException();
            public string Path => "rest/";
            public Uri ComposeUri(string relativePathQueryAndFragment) => null;
        }

        /// <summary>
        /// Records each request and answers through Respond, which the test replaces between steps.
        /// When Respond throws, ExecuteAsync throws directly rather than returning a faulted task.
        /// </summary>
        private sealed class Http : IHttpSession
        {
            public List<HttpRequest> Requests { get; } = new List<HttpRequest>();
            public Func<HttpRequest, HttpResponse> Respond { get; set; }
            public string ServerHost => "crm.example";
            public int ServerPort => 443;
            public bool Secure => true;
            public Uri ComposeUri(string relativePathQueryAndFragment) => new Uri("https://crm.example/" + relativePathQueryAndFragment);
            public IEnumerable<KeyValuePair<string, string>> GetAuthenticationHeaders() => Enumerable.Empty<KeyValuePair<string, string>>();
            public IEnumerable<KeyValuePair<string, string>> GetCookies(string url) => Enumerable.Empty<KeyValuePair<string, string>>();
            public Task<HttpResponse> ExecuteAsync(HttpRequest request, CancellationToken? cancellationToken = null)
            {
                Requests.Add(request);
                return Task.FromResult(Respond(request));
            }
            public HttpEndpoint Endpoint => null;
        }

        private sealed class Backend : IBackendSession
        {
            public Http Http { get; } = new Http();
            public void Setup(IHttpSessionController httpSessionController, IRestSessionController restSessionController) { }
            public void Reset() { }
            public IHttpSession HttpSession => Http;
            /// <summary>
            /// Succeeds for every API, each time with a new Rest.
            /// </summary>
            public bool TryGetRestSession(RestApi restApi, out IRestSession restSession)
            {
                restSession = new Rest();
                return true;
            }
            public IBackendSessionMetadata Metadata => null;
        }

        /// <summary>
        /// The body is base64 of its UTF-8 bytes ("{}" becomes "e30="), and the headers are name
        /// and value pairs.
        /// </summary>
        private static WebAppRestRequest Request(string method, string path, string body) =>
            new WebAppRestRequest(new JObject
            {
                ["method"] = method,
                ["path"] = path,
                ["body"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(body)),
                ["headers"] = new JArray { new JArray("X-Trace", "7") }
            }.ToString());

        [Fact]
        public async Task FetchGoesUnderTheSessionsRestPathOnlyWithTheRestCapabilityAndReportsErrorStatuses()
        {
            var host = new Host();
            var backend = new Backend();
            // Only the backend and the host are given. Every other dependency is null.
            var api = new WebAppApi(null, null, null, backend, null, null, null, null, null, null, host);
            backend.Http.Respond = request => new HttpResponse(HttpStatusCode.OK, new MemoryStream(Encoding.UTF8.GetBytes("{\"id\":1}")));

            // Without the REST capability Fetch throws WebAppRestDisabledException before any HTTP
            // request is made.
            await Assert.ThrowsAsync<WebAppRestDisabledException>(() => api.Fetch(Request("PUT", "/items/1", "{}")));
            Assert.Empty(backend.Http.Requests);

            host.Capabilities = WebAppCapabilities.Rest;
            var response = JObject.Parse((await api.Fetch(Request("PUT", "/items/1", "{}"))).ToJson());

            var sent = Assert.Single(backend.Http.Requests);
            // "/items/1" loses its leading slash and is joined to the REST path "rest/". The
            // method and the X-Trace header pass through, and the response body comes back
            // base64-encoded.
            Assert.Equal("rest/items/1", sent.RelativeUrl);
            Assert.Equal("PUT", sent.Method.Method);
            Assert.Equal("7", sent.Headers.Get("X-Trace").Single().Value);
            Assert.Equal(200, (int)response["status"]);
            Assert.Equal("{\"id\":1}", Encoding.UTF8.GetString(Convert.FromBase64String((string)response["body"])));

            // An HttpRequestStatusException for 404 comes back as a response with status 404, not
            // as an exception. This path has no leading slash and gets the same prefix.
            backend.Http.Respond = request => throw new HttpRequestStatusException(new Uri("https://crm.example/rest/items/2"), HttpStatusCode.NotFound);
            var notFound = JObject.Parse((await api.Fetch(Request("GET", "items/2", ""))).ToJson());
            Assert.Equal(404, (int)notFound["status"]);
        }
    }
}
