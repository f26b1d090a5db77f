using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests.TestSupport
{
    /// <summary>A small HTTP server on 127.0.0.1: answers each request through the given Func and records it.</summary>
    public sealed class LocalHttpServer : IDisposable
    {
        public sealed class Request
        {
            public string Method, Path, Query, Body;
            public WebHeaderCollection Headers;
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly Func<Request, string> answer;
        public readonly List<Request> Requests = new List<Request>();
        public string Url { get; }

        public LocalHttpServer(Func<Request, string> answer)
        {
            this.answer = answer;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                var req = new Request { Method = ctx.Request.HttpMethod, Path = ctx.Request.Url.AbsolutePath, Query = ctx.Request.Url.Query };
                req.Headers = new WebHeaderCollection();
                req.Headers.Add(ctx.Request.Headers);
                using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) req.Body = r.ReadToEnd();
                lock (Requests) Requests.Add(req);
                string text;
                try { text = answer(req) ?? ""; } catch (Exception e) { text = ""; ctx.Response.StatusCode = 500; }
                byte[] data = Encoding.UTF8.GetBytes(text);
                ctx.Response.ContentType = text.StartsWith("<") ? "text/xml; charset=utf-8" : "application/json; charset=utf-8";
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
