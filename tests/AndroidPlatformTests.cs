/*
 * Exercises the Android platform layer from plain test code: the OkHttp-backed HTTP handler, its
 * server certificate trust, image resizing, the platform service registry and the OAuth web
 * authenticator. The HTTP tests run against TestHttpServer, a loopback TCP listener that may wrap
 * each connection in TLS. Each connection serves one request, read until its headers and
 * Content-Length body are complete, and is answered with a raw response from the test's answer
 * function. Answer builds those responses, while Body and Header pull the parts of a request that
 * the echo answer sends back. The registry and authenticator classes join the "IOC" collection
 * because they touch the static container and the static current activity.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using DorvaLin.Android.Core.Platform;
using DorvaLin.Android.Core.Platform.Http;
using LorleRix.Backend.Http.Exceptions;
using LorleRix.Backend.Http.ServerCertificates;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Each test builds its own server, handler or temp folder, so the tests share no state.
    /// </summary>
    public class AndroidPlatformTests
    {
        /// <summary>
        /// The app's HTTP handler (OkHttp) sends the request with its body and headers to the server and reads the
        /// answer back; a redirect is followed (a POST answered with 303 goes on as a GET), unless redirects are off.
        /// </summary>
        [Fact]
        public async Task HttpHandlerSendsTheRequestAndFollowsARedirect()
        {
            // POST /start is answered with a 303 to /done, and every other request is echoed with
            // 201. The echo is the method, the path, the body and the X-Test value, each separated
            // by one space, so PUT /echo with body "hello" and header "one" gives "PUT /echo hello
            // one".
            using var server = new TestHttpServer(null, request =>
                request.StartsWith("POST /start ")
                    ? "HTTP/1.1 303 See Other\r\nLocation: /done\r\nContent-Length: 0\r\n\r\n"
                    : Answer(201, "Created", request.Split(' ')[0] + " " + request.Split(' ')[1] + " " + Body(request) + " " + Header(request, "X-Test")));

            // A handler fresh from the factory follows redirects by default, which the /start
            // request below relies on.
            using (var client = new HttpClient(new OkHttpClientHandlerFactory().Create()))
            {
                var request = new HttpRequestMessage(HttpMethod.Put, server.Uri("/echo")) { Content = new StringContent("hello") };
                request.Headers.Add("X-Test", "one");
                var response = await client.SendAsync(request);

                Assert.Equal(HttpStatusCode.Created, response.StatusCode);
                Assert.Equal("Created", response.ReasonPhrase);
                Assert.Equal("PUT /echo hello one", await response.Content.ReadAsStringAsync());
                // X-Answered is only set by Answer, so this proves response headers are read back
                // from the server.
                Assert.Equal("yes", response.Headers.GetValues("X-Answered").Single());

                var redirected = await client.PostAsync(server.Uri("/start"), new StringContent("form"));
                // The 303 turns the POST into a GET without a body, and the GET sends no X-Test
                // header. Body and Header therefore both give "", which leaves two trailing
                // spaces.
                Assert.Equal("GET /done  ", await redirected.Content.ReadAsStringAsync());
            }

            var notFollowing = new OkHttpClientHandlerFactory().Create();
            // With redirects off the handler must hand back the 303 itself instead of fetching
            // /done.
            notFollowing.AllowAutoRedirect = false;
            using (var client = new HttpClient(notFollowing))
            {
                var response = await client.PostAsync(server.Uri("/start"), new StringContent("form"));
                Assert.Equal(HttpStatusCode.SeeOther, response.StatusCode);
            }
        }

        /// <summary>
        /// A server whose certificate no trusted authority issued is refused with the certificate and its issues (the
        /// user can look at it); once the app trusts that certificate (its thumbprint and issues), the same server is
        /// reached, while another certificate on the same terms is still refused.
        /// </summary>
        [Fact]
        public async Task UntrustedServerCertificateIsRefusedUntilTheAppTrustsIt()
        {
            using var certificate = SelfSignedCertificate("CN=127.0.0.1");
            using var server = new TestHttpServer(certificate, request => Answer(200, "OK", "secure"));

            var handler = new OkHttpClientHandlerFactory().Create();
            using (var client = new HttpClient(handler))
            {
                // The refused request carries the server's certificate and its trust issues, which
                // is what a user would be shown.
                var refused = await Assert.ThrowsAsync<HttpRequestServerCertificateException>(() => client.GetAsync(server.Uri("/")));
                Assert.Equal(certificate.Thumbprint, refused.ServerCertificate.Certificate.Thumbprint);
                Assert.Contains(ServerCertificateTrustIssue.UnknownAuthority, refused.ServerCertificate.Issues);

                // The trust is set on the same handler the client already wraps, so the very next
                // request over that client is accepted.
                handler.CustomServerTrust = ServerTrustConfiguration.FromServerCertificate(refused.ServerCertificate);
                var response = await client.GetAsync(server.Uri("/"));
                Assert.Equal("secure", await response.Content.ReadAsStringAsync());
            }

            // Same subject but a new key gives another thumbprint, so trusting it must not make
            // the server's certificate acceptable.
            using var otherCertificate = SelfSignedCertificate("CN=127.0.0.1");
            var otherTrust = new OkHttpClientHandlerFactory().Create();
            otherTrust.CustomServerTrust = ServerTrustConfiguration.FromTrustedThumbprint(otherCertificate.Thumbprint);
            using (var client = new HttpClient(otherTrust))
            {
                await Assert.ThrowsAsync<HttpRequestServerCertificateException>(() => client.GetAsync(server.Uri("/")));
            }
        }

        /// <summary>
        /// Resizing keeps the picture's proportions inside the requested box and never enlarges: a 400x200 picture
        /// (red left half, blue right half) into 100x100 becomes 100x50 with its halves where they were; one smaller
        /// than the box keeps its size.
        /// </summary>
        [Fact]
        public async Task ImageIsScaledIntoTheBoxKeepingItsProportions()
        {
            var folder = new TempStorageProvider(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "s5-platform-" + Guid.NewGuid().ToString("N"))).TempFolder;
            // These are opaque ARGB colour values, compared directly with pixels read back from
            // the scaled bitmap.
            var red = unchecked((int)0xFFFF0000);
            var blue = unchecked((int)0xFF0000FF);
            // The pixels are row-major, so i % 400 is the column: columns 0–199 are red and
            // 200–399 are blue.
            var pixels = Enumerable.Range(0, 400 * 200).Select(i => i % 400 < 200 ? red : blue).ToArray();
            var input = folder.GetFile("card.png");
            using (var png = new MemoryStream())
            {
                Bitmap.CreateBitmap(pixels, 400, 200, Bitmap.Config.Argb8888).Compress(Bitmap.CompressFormat.Png, 100, png);
                // The stream is rewound so WriteStreamAsync copies the PNG from its start rather
                // than from the end just written.
                png.Position = 0;
                await input.WriteStreamAsync(png);
            }

            var service = new ImageManipulationService();
            var output = folder.GetFile("small.png");
            // The scale is min(100/400, 100/200) = 0.25, so 400x200 becomes 100x50.
            await service.ResizeImageAsync(input, output, 100, 100);

            var options = new BitmapFactory.Options();
            var scaled = BitmapFactory.DecodeFile(output.Path, options);
            Assert.Equal((100, 50), (scaled.Width, scaled.Height));
            var row = new int[100];
            // This reads row 25, the middle of the 50-pixel height. Columns 10 and 90 sit well
            // inside each half, away from the boundary at column 50 where scaling may blend the
            // colours.
            scaled.GetPixels(row, 0, 100, 0, 25, 100, 1);
            Assert.Equal(red, row[10]);
            Assert.Equal(blue, row[90]);

            var unchanged = folder.GetFile("same.png");
            // An 800x800 box is larger than the picture, and since resizing never enlarges, it
            // stays 400x200.
            await service.ResizeImageAsync(input, unchanged, 800, 800);
            var same = BitmapFactory.DecodeFile(unchanged.Path, null);
            Assert.Equal((400, 200), (same.Width, same.Height));
        }

        /// <summary>
        /// The certificate is a self-signed 2048-bit RSA one with SHA-256 and PKCS#1 signatures. It
        /// is valid from a day ago for 30 days, so the current time is always inside its validity
        /// period.
        /// </summary>
        static X509Certificate2 SelfSignedCertificate(string subject)
        {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest(subject, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddIpAddress(IPAddress.Loopback);
            request.CertificateExtensions.Add(names.Build());
            using var created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
            // Exporting to PFX and reloading gives a certificate with a private key that SslStream
            // can use as a server. The reloaded copy belongs to the caller, while the created
            // instance is disposed.
            return X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pfx), null);
        }

        static string Answer(int status, string reason, string body)
        {
            // Content-Length counts UTF-8 bytes, not characters. Connection: close tells the
            // client not to reuse the connection, which matches ServeAsync answering one request
            // per connection.
            return $"HTTP/1.1 {status} {reason}\r\nContent-Type: text/plain\r\nX-Answered: yes\r\nContent-Length: {Encoding.UTF8.GetByteCount(body)}\r\nConnection: close\r\n\r\n{body}";
        }

        /// <summary>
        /// This is only called on requests ServeAsync has found complete, which always contain the
        /// blank line after the headers.
        /// </summary>
        static string Body(string request) => request.Substring(request.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4);

        static string Header(string request, string name)
        {
            // The header name is matched case-insensitively, the value is trimmed, and a missing
            // header gives "". ServeAsync reads "" as a body length of 0.
            var line = request.Split("\r\n").FirstOrDefault(l => l.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase));
            return line?.Substring(name.Length + 1).Trim() ?? "";
        }

        // A small HTTP/1.1 server on the loopback address (TLS with the certificate when one is given): each request is
        // read whole (headers and Content-Length body) and answered with what the answer function returns.
        sealed class TestHttpServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system choose a free port, which Uri reads back from LocalEndpoint.
            /// </summary>
            readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            readonly X509Certificate2 _certificate;
            readonly Func<string, string> _answer;
            readonly CancellationTokenSource _stop = new CancellationTokenSource();

            public TestHttpServer(X509Certificate2 certificate, Func<string, string> answer)
            {
                _certificate = certificate;
                _answer = answer;
                _listener.Start();
                // The accept loop runs in the background until Dispose, and its task is not
                // awaited.
                _ = Task.Run(AcceptAsync);
            }

            public Uri Uri(string path) => new Uri($"{(_certificate != null ? "https" : "http")}://127.0.0.1:{((IPEndPoint)_listener.LocalEndpoint).Port}{path}");

            async Task AcceptAsync()
            {
                while (!_stop.IsCancellationRequested)
                {
                    TcpClient client;
                    try
                    {
                        // Cancelling the token or stopping the listener makes this throw, which
                        // ends the loop.
                        client = await _listener.AcceptTcpClientAsync(_stop.Token);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    // Each connection is served on its own task so accepting goes on meanwhile.
                    _ = Task.Run(() => ServeAsync(client));
                }
            }

            async Task ServeAsync(TcpClient client)
            {
                using (client)
                {
                    try
                    {
                        Stream stream = client.GetStream();
                        if (_certificate != null)
                        {
                            var ssl = new SslStream(stream);
                            // When a certificate is given, the TLS handshake happens before any
                            // request bytes are read.
                            await ssl.AuthenticateAsServerAsync(_certificate);
                            stream = ssl;
                        }
                        var buffer = new MemoryStream();
                        var chunk = new byte[4096];
                        while (true)
                        {
                            // The whole buffer is decoded again after every read, until the blank
                            // line after the headers appears.
                            var text = Encoding.UTF8.GetString(buffer.ToArray());
                            var end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                            if (end >= 0)
                            {
                                var length = Header(text, "Content-Length");
                                // The request is complete once the bytes after the blank line
                                // reach Content-Length; "hello" needs 5. end is a character index
                                // and this counts bytes, and the two agree while the headers are
                                // ASCII.
                                if (Encoding.UTF8.GetByteCount(text) - end - 4 >= (length.Length > 0 ? int.Parse(length) : 0))
                                {
                                    var answer = Encoding.UTF8.GetBytes(_answer(text));
                                    await stream.WriteAsync(answer);
                                    await stream.FlushAsync();
                                    // Returning disposes the client, closing the connection after
                                    // the single answer.
                                    return;
                                }
                            }
                            var read = await stream.ReadAsync(chunk);
                            // If the peer closes before the request is complete, nothing is
                            // answered.
                            if (read == 0)
                            {
                                return;
                            }
                            buffer.Write(chunk, 0, read);
                        }
                    }
                    catch (Exception)
                    {
                        // A client that only looks at the certificate closes the connection after the handshake.
                    }
                }
            }

            public void Dispose()
            {
                // Cancelling ends the accept loop, and stopping the listener releases the port.
                _stop.Cancel();
                _listener.Stop();
            }
        }
    }

    /// <summary>
    /// Registry initialization writes into the static IOC container, so this class runs in the same
    /// collection as the other container users.
    /// </summary>
    [Collection("IOC")]
    public class AndroidPlatformRegistryTests
    {
        /// <summary>
        /// The platform registry fills the container with the Android services: the app's HTTP goes through the
        /// OkHttp handler; the location service is chosen once by Google Play services, which the host lacks, so it is
        /// the platform's GeoLocationService rather than the fused provider.
        /// </summary>
        [Fact]
        public void PlatformRegistryRegistersOkHttpAndChoosesTheLocationServiceByPlayServices()
        {
            // Initialize fills the static container that the Resolve calls below read from.
            new TestPlatformServiceRegistry(new TestApplication()).Initialize();

            Assert.IsType<OkHttpClientHandler>(DorvaLin.Core.Base.IOC.Resolve<DorvaLin.CrossApp.Core.Backend.Http.Client.INativeHttpClientHandlerFactory>().Create());
            Assert.IsType<GeoLocationService>(DorvaLin.Core.Base.IOC.Resolve<DorvaLin.Core.DSL.ViewModel.Service.IGeoLocationService>());
        }

        private sealed class TestApplication : DorvaLin.Android.Core.ApplicationBase
        {
            /// <summary>
            /// A zero handle with DoNotTransfer makes the application object without a Java object
            /// behind it.
            /// </summary>
            public TestApplication()
                : base(IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
            {
            }

            public override Type[] WidgetProviderTypes => Type.EmptyTypes;

            /// <summary>
            /// Only the platform registry is exercised here, so any call to this method fails the
            /// test.
            /// </summary>
            protected override DorvaLin.CrossApp.Core.ServiceRegistry CreateServiceRegistry() => throw new NotSupportedException();
        }

        private sealed class TestPlatformServiceRegistry : DorvaLin.Android.Core.PlatformServiceRegistry
        {
            public TestPlatformServiceRegistry(DorvaLin.Android.Core.ApplicationBase application)
                : base(application)
            {
            }

            /// <summary>
            /// The test assembly stands in as the product assembly the registry uses.
            /// </summary>
            public override System.Reflection.Assembly ProductAssembly => typeof(TestPlatformServiceRegistry).Assembly;

            protected override void RegisterProductServices()
            {
            }
        }
    }

    [Collection("IOC")]
    public class AndroidOAuthWebAuthenticatorTests
    {
        /// <summary>
        /// A second sign-in started (off the first one's thread) while the first still waits cancels the first; the
        /// first call ending after that leaves the second waiting, so the callback completes the second.
        /// </summary>
        [Fact]
        public void SecondSignInCompletesAfterTheCancelledFirstOneEnds()
        {
            // The first sign-in starts under a context that only queues posted work, so its
            // continuations wait until RunQueued.
            var previous = SynchronizationContext.Current;
            var context = new QueuedContext();
            SynchronizationContext.SetSynchronizationContext(context);
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = new BrowserStartingActivity();
            try
            {
                var authenticator = new DorvaLin.Android.Core.Login.Services.OAuthWebAuthenticator();
                var first = authenticator.AuthenticateAsync(new Uri("https://crm.example/auth"));
                // Clearing the context lets the second sign-in run as if it were on another
                // thread.
                SynchronizationContext.SetSynchronizationContext(null);
                var second = authenticator.AuthenticateAsync(new Uri("https://crm.example/auth"));
                // The first call's continuations run only now, after the second sign-in has
                // already cancelled it.
                context.RunQueued();
                // The callback passes "session" then "code", and the awaited result comes back as
                // (code, session).
                authenticator.HandleAuthenticationCallback("session", "code");
                context.RunQueued();

                Assert.True(first.IsCanceled);
                Assert.True(second.IsCompletedSuccessfully);
                Assert.Equal(("code", "session"), second.Result);
            }
            finally
            {
                // The previous context and the static current activity are restored so later tests
                // in the collection start clean.
                SynchronizationContext.SetSynchronizationContext(previous);
                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = null;
            }
        }

        /// <summary>
        /// A sign-in started again before its tab was hidden (after the browser fallback) does not add the tab's
        /// handlers a second time: when the tab service connects, the sign-in tab is launched once.
        /// </summary>
        [Fact]
        public void RepeatedSignInLaunchesTheTabOnceWhenTheServiceConnects()
        {
            var activity = new BrowserStartingActivity();
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
            try
            {
                var authenticator = new DorvaLin.Android.Core.Login.Services.OAuthWebAuthenticator();
                _ = authenticator.AuthenticateAsync(new Uri("https://crm.example/auth"));
                _ = authenticator.AuthenticateAsync(new Uri("https://crm.example/auth"));
                const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                // The private tab manager is reached by reflection to raise its service-connected
                // event the way the tab service would.
                var manager = authenticator.GetType().GetField("_customTabsActivityManager", Private).GetValue(authenticator);
                var connected = (Delegate)manager.GetType().GetField("CustomTabsServiceConnected", Private).GetValue(manager);
                // The counter is reset because the two sign-ins may already have started the
                // browser, and only the launch triggered by the connection is counted.
                activity.Started = 0;

                // The event's handlers are invoked with a null sender and null arguments.
                connected.DynamicInvoke(null, null);

                Assert.Equal(1, activity.Started);
            }
            finally
            {
                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = null;
            }
        }

        private sealed class BrowserStartingActivity : global::Android.App.Activity
        {
            /// <summary>
            /// This counts StartActivity calls instead of launching anything.
            /// </summary>
            public int Started;

            public override void StartActivity(global::Android.Content.Intent intent)
            {
                Started++;
            }
        }

        private sealed class QueuedContext : SynchronizationContext
        {
            private readonly System.Collections.Generic.Queue<Action> _queued = new System.Collections.Generic.Queue<Action>();

            /// <summary>
            /// Post only queues the callback, and it runs when RunQueued is called.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => _queued.Enqueue(() => d(state));

            public void RunQueued()
            {
                // The loop runs until the queue is empty, including callbacks posted while earlier
                // ones run.
                while (_queued.Count > 0)
                    _queued.Dequeue()();
            }
        }
    }
}
