/*
 * Accepts TCP connections on the loopback interface and passes each one to a request-handling
 * delegate, wrapping the socket in a TLS stream from the security object when TLS is enabled.
 * Derived classes call StartListening and StopListening from their StartAsync and Stop.
 * StartListening binds the listener, records BaseUri and launches a background accept loop that
 * runs until a shared cancellation token is cancelled. Each accepted client runs on its own task,
 * which wraps the stream in request and response adapters, awaits the delegate, flushes, and then
 * disposes the stream and the client. Cancellation and disposal exceptions are not logged, because
 * stopping the listener raises them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server
{
    public abstract class TcpWebServerListenerBase : IWebServerListener
    {
        private static readonly ILogger Logger = LogManager.Get<TcpWebServerListenerBase>();

        private readonly WebServerHandleClientDelegate _handleClientDelegate;

        private TcpListener _listener;
        private CancellationTokenSource _cancellationTokenSource;

        public abstract Task StartAsync();

        public abstract void Stop();

        protected string UriHost => "127.0.0.1";

        /// <summary>
        /// Reads the port from the bound endpoint, so a listener started on port 0 reports the port
        /// the OS assigned. Before StartListening, _listener is null and this throws.
        /// </summary>
        protected int ListeningPort => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public Uri BaseUri { get; private set; }

        public IWebServerSecurity Security { get; }

        protected TcpWebServerListenerBase(WebServerHandleClientDelegate handleClientDelegate, IWebServerSecurity security)
        {
            _handleClientDelegate = handleClientDelegate;
            Security = security;
        }

        protected void StartListening(int port)
        {
            // A second call while already listening is ignored, so the port passed to that call
            // has no effect.
            if (_listener != null)
                return;

            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();

            string uriSchema = Security.TlsEnabled ? "https" : "http";
            BaseUri = new Uri($"{uriSchema}://{UriHost}:{ListeningPort}/");
            _cancellationTokenSource = new CancellationTokenSource();

            // StartListening returns without waiting for the accept loop, which runs in the
            // background.
            Task.Run(async () =>
            {
                await AcceptClientsAsync(_listener, _cancellationTokenSource.Token);
            }, _cancellationTokenSource.Token);
        }

        protected void StopListening()
        {
            if (_listener == null)
                return;

            try
            {
                // Cancelling first makes the accept loop exit once its pending accept ends, and
                // makes in-flight final flushes stop; stopping the listener then ends that pending
                // accept with an exception, which the loop catches before it checks the token.
                _cancellationTokenSource?.Cancel();
            }
            catch (Exception exception)
            {
                if (ShouldLogException(exception))
                    Logger.Error("Failed cancelling web listener requests.", exception);
            }

            _listener.Stop();
            // Clearing both fields lets StartListening run again.
            _cancellationTokenSource = null;
            _listener = null;
        }

        private async Task AcceptClientsAsync(TcpListener listener, CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    TcpClient client = await listener.AcceptTcpClientAsync();

                    // Handle all incoming connections in separated async task.
                    Task.Run(async () =>
                    {
                        // The token reaches only the final flush here; the delegate itself gets no
                        // token.
                        await HandleClientAsync(client, cancellationToken);
                    }).Forget();
                }
                catch (Exception exception)
                {
                    // A failed accept is logged and the loop retries; only the cancelled token
                    // ends the loop.
                    if (ShouldLogException(exception))
                        Logger.Error("Failed accepting incoming connection.", exception);
                }
            }
        }

        private async Task HandleClientAsync(TcpClient client, CancellationToken cancellationToken)
        {
            // The client is disposed after the inner stream, on both success and failure.
            using (client)
            {
                try
                {
                    using (Stream networkOrSecureStream = await GetClientStreamAsync(client))
                    {
                        var input = new InputNetworkStreamWrapper(networkOrSecureStream);
                        var output = new OutputNetworkStreamWrapper(networkOrSecureStream);

                        await _handleClientDelegate(input, output);
                        // Sends any bytes still buffered, such as in a TLS stream, before the
                        // stream is disposed.
                        await networkOrSecureStream.FlushAsync(cancellationToken);
                    }
                }
                catch (Exception exception)
                {
                    if (ShouldLogException(exception))
                        Logger.Error("Failed handling incoming connection.", exception);
                }
            }
        }

        protected async Task<Stream> GetClientStreamAsync(TcpClient client)
        {
            NetworkStream networkStream = client.GetStream();

            if (!Security.TlsEnabled)
                return networkStream;

            // The TLS handshake happens in this call, so a handshake failure is caught and logged
            // by HandleClientAsync.
            return await Security.GetSecureClientStreamAsync(networkStream);
        }

        private bool ShouldLogException(Exception exception)
        {
            // Other exception types are logged.
            return !(exception is OperationCanceledException) && !(exception is ObjectDisposedException);
        }

        #region Input/Output wrapper

        private class InputNetworkStreamWrapper : IWebRequestStream
        {
            private readonly Stream _networkStream;

            public InputNetworkStreamWrapper(Stream networkStream)
            {
                _networkStream = networkStream;
            }

            public async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            {
                return await _networkStream.ReadAsync(buffer, offset, count, cancellationToken);
            }

            public void Dispose()
            {
                // We don't want to dispose here, instead it is handled in owner - see "HandleClientAsync()".
            }
        }

        private class OutputNetworkStreamWrapper : IWebResponseStream
        {
            private readonly Stream _networkStream;

            public OutputNetworkStreamWrapper(Stream networkStream)
            {
                _networkStream = networkStream;
            }

            public async Task WriteLinesAsync(IEnumerable<string> lines)
            {
                // leaveOpen is true, so disposing the writer leaves the network stream open for
                // later writes. Text is written as ASCII with a 1024-byte buffer.
                using (var writer = new StreamWriter(_networkStream, Encoding.ASCII, 1024, true))
                {
                    foreach (string line in lines)
                    {
                        await writer.WriteLineAsync(line);
                    }

                    await writer.FlushAsync();
                }
            }

            public async Task WriteAsync(byte[] buffer, int offset, int count)
            {
                await _networkStream.WriteAsync(buffer, offset, count);
            }

            public void Dispose()
            {
                // We don't want to dispose here, instead it is handled in owner - see "HandleClientAsync()".
            }
        }

        #endregion
    }
}
