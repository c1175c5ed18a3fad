/*
 * Serves canned responses on a loopback port and records each request's path and Authorization
 * header. The constructor picks a free port, starts the listener and leaves a background loop
 * handling one request at a time. The caller's answer function maps a request path to a status and
 * a body, and every response is sent as JSON.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace PriteTec.Core.UnitTests.Composition
{
    /// <summary>A few routes of a backend, served on a free 127.0.0.1 port; remembers each request's path and Authorization.</summary>
    public sealed class LocalHttp : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<string, (int status, string body)> _answer;

        public LocalHttp(Func<string, (int status, string body)> answer)
        {
            _answer = answer;
            // Port 0 makes the OS assign a free port; the probe is stopped right away so
            // HttpListener can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // The URL ends in "/", which HttpListener requires of a prefix; callers trim or append
            // to it.
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // Runs the loop in the background; the constructor returns as soon as the listener is
            // started.
            Task.Run(Serve);
        }

        public string Url { get; }

        /// <summary>
        /// Concurrent because the serving loop enqueues while a test may be reading; the header
        /// value is null when a request carries none.
        /// </summary>
        public ConcurrentQueue<(string path, string authorization)> Requests { get; } = new ConcurrentQueue<(string, string)>();

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContextAsync throws once Dispose closes the listener, and that ends the loop
                // quietly.
                try { context = await _listener.GetContextAsync(); } catch { return; }
                var path = context.Request.Url.AbsolutePath;
                Requests.Enqueue((path, context.Request.Headers["Authorization"]));
                var (status, body) = _answer(path);
                // A null body from the answer function is sent as an empty response.
                var bytes = Encoding.UTF8.GetBytes(body ?? "");
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Closing stops IsListening and faults the pending GetContextAsync, which ends Serve.
        /// </summary>
        public void Dispose() => _listener.Close();
    }
}
