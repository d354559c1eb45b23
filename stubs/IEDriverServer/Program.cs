// Stands in for Internet Explorer's WebDriver server (IEDriverServer.exe), which Selenium's
// InternetExplorerDriverService starts with --port=N. It answers only what starting and ending an
// InternetExplorerDriver needs, in WebDriver's JSON: GET /status, POST /session (a fresh session id and the
// capabilities asked for), DELETE /session/{id} and GET /shutdown; anything else is "unknown command".
// It drives no browser (the program's test runs on the IE stand-in in stubs/WatiN), and it ends when the
// program that started it ends.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace IEDriverServer;

static class Program
{
    static readonly HashSet<string> Sessions = new HashSet<string>();

    static int Main(string[] args)
    {
        int port = 5555;
        foreach (string arg in args)
        {
            if (arg.StartsWith("--port="))
                port = int.Parse(arg.Substring("--port=".Length));
        }

        int parent = ParentId();
        var watch = new Thread(() =>
        {
            while (ParentId() == parent)
                Thread.Sleep(500);
            Environment.Exit(0);
        }) { IsBackground = true };
        watch.Start();

        var listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:" + port + "/");
        listener.Start();
        Console.WriteLine("Listening on port " + port);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            bool shutdown = Answer(context);
            if (shutdown)
                return 0;
        }
    }

    /// <summary>The parent's process id, read from /proc; it changes when the parent ends.</summary>
    static int ParentId()
    {
        string stat = File.ReadAllText("/proc/self/stat");
        return int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
    }

    static bool Answer(HttpListenerContext context)
    {
        string method = context.Request.HttpMethod;
        string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();

        if (method == "GET" && path.Length == 1 && path[0] == "status")
        {
            Reply(context, 200, new JsonObject { ["ready"] = true, ["message"] = "Ready to create a session." });
        }
        else if (method == "POST" && path.Length == 1 && path[0] == "session")
        {
            string id = Guid.NewGuid().ToString();
            Sessions.Add(id);
            Reply(context, 200, new JsonObject { ["sessionId"] = id, ["capabilities"] = Asked(body) });
        }
        else if (method == "DELETE" && path.Length == 2 && path[0] == "session")
        {
            if (Sessions.Remove(path[1]))
                Reply(context, 200, null);
            else
                Error(context, 404, "invalid session id", "No session " + path[1]);
        }
        else if (method == "GET" && path.Length == 1 && path[0] == "shutdown")
        {
            Reply(context, 200, null);
            return true;
        }
        else
        {
            Error(context, 404, "unknown command", "Unknown command: " + method + " " + context.Request.Url.AbsolutePath);
        }
        return false;
    }

    /// <summary>
    /// The capabilities a new-session request asks for: W3C's alwaysMatch merged with the first
    /// firstMatch entry, else the legacy desiredCapabilities.
    /// </summary>
    static JsonObject Asked(string body)
    {
        var asked = new JsonObject();
        JsonNode request = string.IsNullOrWhiteSpace(body) ? null : JsonNode.Parse(body);
        JsonNode w3c = request?["capabilities"];
        var parts = w3c != null
            ? new[] { w3c["alwaysMatch"], (w3c["firstMatch"] as JsonArray)?.FirstOrDefault() }
            : new[] { request?["desiredCapabilities"] };
        foreach (JsonObject part in parts.OfType<JsonObject>())
        {
            foreach (var capability in part)
                asked[capability.Key] = capability.Value?.DeepClone();
        }
        return asked;
    }

    static void Error(HttpListenerContext context, int status, string error, string message)
    {
        Reply(context, status, new JsonObject { ["error"] = error, ["message"] = message, ["stacktrace"] = "" });
    }

    static void Reply(HttpListenerContext context, int status, JsonNode value)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(new JsonObject { ["value"] = value }.ToJsonString());
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }
}
