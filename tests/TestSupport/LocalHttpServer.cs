using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests.TestSupport
{
    /// <summary>One request as the listener saw it.</summary>
    public class RecordedRequest
    {
        public string Method;
        public string Path;
        public string Query;
        public NameValueCollection Headers;
        public string Body;
    }

    /// <summary>
    /// A small HTTP listener on 127.0.0.1 with a free port. Each request is recorded and answered with
    /// the text the given Func returns (JSON). Stops on Dispose.
    /// </summary>
    public sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Func<RecordedRequest, string> answer;
        public readonly ConcurrentQueue<RecordedRequest> Requests = new ConcurrentQueue<RecordedRequest>();
        public string BaseUrl { get; }

        public LocalHttpServer(Func<RecordedRequest, string> answer)
        {
            this.answer = answer;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch { return; }
                var req = new RecordedRequest
                {
                    Method = ctx.Request.HttpMethod,
                    Path = ctx.Request.Url.AbsolutePath,
                    Query = ctx.Request.Url.Query,
                    Headers = ctx.Request.Headers,
                };
                using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) req.Body = r.ReadToEnd();
                Requests.Enqueue(req);
                byte[] data = Encoding.UTF8.GetBytes(answer(req) ?? "");
                ctx.Response.ContentType = "application/json;charset=UTF-8";
                ctx.Response.ContentLength64 = data.Length;
                ctx.Response.OutputStream.Write(data, 0, data.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch { }
        }
    }
}
