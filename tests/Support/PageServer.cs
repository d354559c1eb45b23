using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests.Support
{
    /// <summary>
    /// A small web server on 127.0.0.1 for tests: it serves the pages a test gives it, by path,
    /// and answers /echo (GET or POST) with a page listing each field it got as
    /// <c>&lt;li id="name"&gt;value&lt;/li&gt;</c>. Unknown paths answer 404.
    /// </summary>
    public sealed class PageServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, string> _pages = new ConcurrentDictionary<string, string>();
        private readonly Thread _thread;

        /// <summary>Base address with a trailing slash, e.g. http://127.0.0.1:40123/</summary>
        public string Url { get; }

        /// <summary>Every request's path and query, in order.</summary>
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        /// <summary>The fields of each request to /echo, in order.</summary>
        public ConcurrentQueue<NameValueCollection> Echoes { get; } = new ConcurrentQueue<NameValueCollection>();

        /// <summary>The fields of the last request to /echo (empty before the first).</summary>
        public NameValueCollection Echoed => Echoes.LastOrDefault() ?? new NameValueCollection();

        public PageServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        /// <summary>Serves html at path ("/" or "form.html" or "/a/b.html").</summary>
        public PageServer Page(string path, string html)
        {
            _pages["/" + path.TrimStart('/')] = html;
            return this;
        }

        /// <summary>Full address of a path on this server.</summary>
        public string At(string path) => Url + path.TrimStart('/');

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch { return; }
                try { Answer(context); }
                catch { }
                finally { context.Response.Close(); }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            Requests.Enqueue(context.Request.Url.PathAndQuery);
            string html;
            if (path == "/echo")
            {
                var fields = new NameValueCollection();
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    foreach (string pair in (context.Request.Url.Query.TrimStart('?') + "&" + reader.ReadToEnd()).Split('&'))
                        if (pair.Length > 0)
                            fields.Add(Unescape(pair.Split('=')[0]), pair.Contains("=") ? Unescape(pair.Substring(pair.IndexOf('=') + 1)) : "");
                Echoes.Enqueue(fields);
                var list = new StringBuilder("<html><body><h1>Echo</h1><ul>");
                foreach (string key in fields.AllKeys)
                    list.Append("<li id=\"" + key + "\">" + WebUtility.HtmlEncode(fields[key]) + "</li>");
                html = list.Append("</ul></body></html>").ToString();
            }
            else if (!_pages.TryGetValue(path, out html))
            {
                context.Response.StatusCode = 404;
                html = "<html><body>Not found</body></html>";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(html);
            context.Response.ContentType = "text/html; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static string Unescape(string text) => Uri.UnescapeDataString(text.Replace('+', ' '));

        public void Dispose()
        {
            try { _listener.Stop(); _listener.Close(); } catch { }
        }
    }
}
