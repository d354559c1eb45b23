// Stand-in for WatiN's Document, DomContainer, Frame, Browser and IE, and for the Internet Explorer they
// drive: a page is fetched (http, https, file) and parsed by HtmlAgilityPack, its iframes are loaded
// from their src, each visited URL is appended to the UrlHistoryLibrary history file, and each IE
// owns a placeholder child process (`tail -f --pid=<this program> /dev/null`) standing for the
// browser's process.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using HtmlAgilityPack;
using WatiN.Core.Constraints;
using WatiN.Core.Native.Windows;

namespace WatiN.Core
{
    /// <summary>One loaded document: the page of a browser or of one of its frames.</summary>
    public class Document
    {
        internal HtmlDocument Dom = Parse("");
        internal Uri Url;
        private readonly Browser _browser;

        internal Document(Browser browser)
        {
            _browser = browser ?? (Browser)this;
        }

        /// <summary>The browser that shows this document.</summary>
        public DomContainer DomContainer => _browser;
        public string Html => Dom.DocumentNode.OuterHtml;
        public List<Frame> Frames { get; } = new List<Frame>();
        public List<Link> Links => Nodes(Kinds.Link).Select(n => new Link(this, n, null, "")).ToList();
        public List<CheckBox> CheckBoxes => Nodes(Kinds.CheckBox).Select(n => new CheckBox(this, n, null, "")).ToList();
        public List<Element> Elements => Nodes(Kinds.Any).Select(n => WatiN.Core.Element.Wrap(this, n)).ToList();

        public Element Element(Constraint find)
        {
            HtmlNode node = First(Kinds.Any, find);
            return node != null ? WatiN.Core.Element.Wrap(this, node) : new Element(this, null, () => First(Kinds.Any, find), find.ToString());
        }

        public Button Button(Constraint find) => new Button(this, null, () => First(Kinds.Button, find), find.ToString());
        public Div Div(Constraint find) => new Div(this, null, () => First(Kinds.Div, find), find.ToString());
        public Div Div(string id) => Div(Find.ById(id));
        public TextField TextField(Constraint find) => new TextField(this, null, () => First(Kinds.TextField, find), find.ToString());
        public SelectList SelectList(Constraint find) => new SelectList(this, null, () => First(Kinds.SelectList, find), find.ToString());
        public RadioButton RadioButton(Constraint find) => new RadioButton(this, null, () => First(Kinds.RadioButton, find), find.ToString());
        public CheckBox CheckBox(Constraint find) => new CheckBox(this, null, () => First(Kinds.CheckBox, find), find.ToString());

        private IEnumerable<HtmlNode> Nodes(Func<HtmlNode, bool> kind)
        {
            return Dom.DocumentNode.Descendants().Where(n => n.NodeType == HtmlNodeType.Element && kind(n));
        }

        private HtmlNode First(Func<HtmlNode, bool> kind, Constraint find)
        {
            return Nodes(kind).FirstOrDefault(n => find.Matches(name => WatiN.Core.Element.ReadAttribute(n, name)));
        }

        /// <summary>Loads are synchronous, so a load is always complete.</summary>
        public void WaitForComplete() { }
        public void WaitForComplete(int waitForCompleteTimeOut) { }

        /// <summary>There is no script engine: a script changes nothing.</summary>
        public void RunScript(string scriptCode) { }

        /// <summary>Fetches uri and makes the answer the current document; a browser also loads its iframes.</summary>
        internal void Load(Uri uri, string postBody)
        {
            Uri finalUri;
            string html = Fetch(uri, postBody, out finalUri);
            Url = finalUri;
            Dom = Parse(html);
            if (finalUri.Scheme != "about") UrlHistoryLibrary.UrlHistoryFile.Append(finalUri.ToString());
            Frames.Clear();
            if (this is Browser)
            {
                foreach (HtmlNode iframe in Dom.DocumentNode.Descendants("iframe"))
                {
                    Frame frame = new Frame(_browser, iframe);
                    string src = HtmlEntity.DeEntitize(iframe.GetAttributeValue("src", ""));
                    try
                    {
                        if (src != "" && !src.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)) frame.Load(new Uri(Url, src), null);
                    }
                    catch (WebException) { }
                    catch (IOException) { }
                    Frames.Add(frame);
                }
            }
        }

        /// <summary>Submits form with its fields' current values (and the submitter's), as its method says.</summary>
        internal void Submit(HtmlNode form, HtmlNode submitter)
        {
            List<string> pairs = new List<string>();
            foreach (HtmlNode field in form.Descendants().Where(n => n.Name == "input" || n.Name == "select" || n.Name == "textarea" || n.Name == "button"))
            {
                string name = field.GetAttributeValue("name", "");
                if (name == "" || field.Attributes["disabled"] != null) continue;
                if ((Kinds.CheckBox(field) || Kinds.RadioButton(field)) && field.Attributes["checked"] == null) continue;
                if (Kinds.Button(field) && field != submitter || field.Name == "input" && WatiN.Core.Element.InputType(field) == "file") continue;
                IEnumerable<string> values = field.Name == "select"
                    ? field.Descendants("option").Where(o => o.Attributes["selected"] != null).Select(WatiN.Core.Element.ValueOf).DefaultIfEmpty(WatiN.Core.Element.ValueOf(field)).Where(v => v != null)
                    : new[] { WatiN.Core.Element.ValueOf(field) ?? "" };
                foreach (string value in values)
                    pairs.Add(WebUtility.UrlEncode(name) + "=" + WebUtility.UrlEncode(value));
            }
            string query = string.Join("&", pairs);
            string action = form.GetAttributeValue("action", "");
            Uri target = action == "" ? Url : new Uri(Url, HtmlEntity.DeEntitize(action));
            if (form.GetAttributeValue("method", "get").ToLowerInvariant() == "post")
                Load(target, query);
            else
                Load(new UriBuilder(target) { Query = query, Fragment = "" }.Uri, null);
        }

        /// <summary>A URL as typed in the address bar: absolute, a file path, or a host name.</summary>
        internal static Uri ToUri(string url)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri)) return uri;
            if (File.Exists(url)) return new Uri(Path.GetFullPath(url));
            return new Uri("http://" + url);
        }

        private string Fetch(Uri uri, string postBody, out Uri finalUri)
        {
            finalUri = uri;
            if (uri.Scheme == "about") return "";
            if (uri.IsFile) return File.ReadAllText(uri.LocalPath);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.CookieContainer = _browser.Cookies;
            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1)";
            if (postBody != null)
            {
                byte[] body = Encoding.UTF8.GetBytes(postBody);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (Stream stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            }
            WebResponse response;
            try
            {
                response = request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                // An error status still shows its page, as a browser does.
                response = e.Response;
            }
            using (response)
            {
                finalUri = response.ResponseUri;
                string charset = (response as HttpWebResponse)?.ContentType?.Split(';').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("charset=", StringComparison.OrdinalIgnoreCase));
                Encoding encoding = Encoding.UTF8;
                try { if (charset != null) encoding = Encoding.GetEncoding(charset.Substring(8).Trim('"')); } catch (ArgumentException) { }
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding)) return reader.ReadToEnd();
            }
        }

        private static HtmlDocument Parse(string html)
        {
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(html);
            return document;
        }
    }

    /// <summary>An iframe of the page, holding the document loaded from its src.</summary>
    public class Frame : Document
    {
        private readonly HtmlNode _iframe;

        internal Frame(Browser browser, HtmlNode iframe) : base(browser)
        {
            _iframe = iframe;
        }

        public string GetAttributeValue(string attributeName)
        {
            return WatiN.Core.Element.ReadAttribute(_iframe, attributeName);
        }
    }

    public class DomContainer : Document
    {
        internal DomContainer() : base(null) { }
    }

    public class Browser : DomContainer
    {
        internal static readonly List<Browser> Open = new List<Browser>();
        internal readonly CookieContainer Cookies = new CookieContainer();

        internal Browser()
        {
            lock (Open) Open.Add(this);
        }

        internal virtual string Hwnd => null;

        public void GoTo(string url)
        {
            Load(ToUri(url), null);
        }

        public void Refresh()
        {
            Load(Url, null);
        }

        /// <summary>An open browser of this program whose window handle fits the constraint.</summary>
        public static T AttachTo<T>(Constraint findBy) where T : Browser
        {
            lock (Open)
            {
                T found = Open.OfType<T>().FirstOrDefault(b => findBy.Matches(name => name.ToLowerInvariant() == "hwnd" ? b.Hwnd : null));
                if (found == null) throw new Exception("Could not find an " + typeof(T).Name + " window matching constraint: " + findBy);
                return found;
            }
        }
    }

    /// <summary>
    /// The Internet Explorer stand-in. Its placeholder process's id is ProcessID, and its window
    /// handle is that process's main window handle as the system reports it (a placeholder has no
    /// window, so here it is 0); killing that process or Close/Dispose closes the browser.
    /// </summary>
    public class IE : Browser, IDisposable
    {
        private readonly Process _process;

        /// <summary>The placeholder waits on nothing and ends by itself once this program has ended.</summary>
        public IE()
        {
            _process = Process.Start(new ProcessStartInfo("tail", "-f --pid=" + Process.GetCurrentProcess().Id + " /dev/null") { UseShellExecute = false });
            GoTo("about:blank");
        }

        public int ProcessID => _process.Id;

        internal override string Hwnd => _process.HasExited ? null : _process.MainWindowHandle.ToString();

        /// <summary>There is no window to show.</summary>
        public void ShowWindow(NativeMethods.WindowShowStyle showStyle) { }

        public void Close()
        {
            lock (Open) Open.Remove(this);
            try
            {
                if (!_process.HasExited) _process.Kill();
                _process.WaitForExit(5000);
            }
            catch (InvalidOperationException) { }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
