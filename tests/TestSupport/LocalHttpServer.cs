/*
 * Runs a loopback HTTP listener for the tests. The constructor picks a free port and starts one
 * background thread that takes requests one at a time; each request is read whole, appended to
 * Requests, passed to the handler, and its Reply written back. Tests give Url to the client under
 * test and inspect Requests afterwards. Dispose, or the timer, closes the listener, and that ends
 * the serving thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests.TestSupport
{
    /// <summary>
    /// A small HTTP server on a free 127.0.0.1 port. Each request is recorded and answered through the
    /// handler; a HEAD request gets the reply's headers and length without its body. Stops on Dispose,
    /// or by itself after two minutes.
    /// </summary>
    public sealed class LocalHttpServer : IDisposable
    {
        public sealed class Request
        {
            public string Method;
            public string Path;
            public NameValueCollection Headers;
            public byte[] Body;
            /// <summary>
            /// Decodes the recorded body as UTF-8; Body is filled from a MemoryStream, so an empty
            /// request gives an empty string.
            /// </summary>
            public string Text => Encoding.UTF8.GetString(Body);
        }

        public sealed class Reply
        {
            public int Status = 200;
            public byte[] Body = new byte[0];
            public string ContentType = "application/json;charset=UTF-8";
            public Dictionary<string, string> Headers = new Dictionary<string, string>();

            /// <summary>
            /// Status 200 and the JSON content type stay at their defaults.
            /// </summary>
            public static Reply Json(string json) => new Reply { Body = Encoding.UTF8.GetBytes(json) };
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly Func<Request, Reply> handler;
        private readonly Timer lifetime;
        public readonly List<Request> Requests = new List<Request>();
        public string Url { get; }

        public LocalHttpServer(Func<Request, Reply> handler)
        {
            this.handler = handler;
            // Binding a TcpListener to port 0 makes the system pick a free port, which is read and
            // then released so HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            lifetime = new Timer(_ => Dispose(), null, TimeSpan.FromMinutes(2), Timeout.InfiniteTimeSpan);
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once the listener is closed, and returning here ends the
                // thread.
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                // A throwing handler aborts only that connection, so that request fails and the
                // loop goes on serving the next.
                try { Answer(context); }
                catch (Exception) { context.Response.Abort(); }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            var request = new Request
            {
                Method = context.Request.HttpMethod,
                Path = context.Request.Url.AbsolutePath,
                Headers = context.Request.Headers,
                Body = body.ToArray()
            };
            // Recorded before the handler runs, so a request is counted even when its handler
            // throws.
            lock (Requests) Requests.Add(request);
            Reply reply = handler(request);
            var response = context.Response;
            response.StatusCode = reply.Status;
            response.ContentType = reply.ContentType;
            foreach (var header in reply.Headers) response.Headers[header.Key] = header.Value;
            // Set before any body is written, so HEAD replies still announce the body's length.
            response.ContentLength64 = reply.Body.Length;
            if (request.Method != "HEAD") response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            response.Close();
        }

        public void Dispose()
        {
            lifetime?.Dispose();
            // Closing a second time, by the timer and by a using block, is tolerated.
            try { listener.Close(); } catch (ObjectDisposedException) { }
        }
    }
}
