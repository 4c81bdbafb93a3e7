// Stand-in for the game's sign-in API server, used so APIMan can be run and tested.
// Serves under /api/: POST /api/auth/gametoken issues a token; GET /api/Game/ValidateLogin answers 200
// when its Authorization header is "Bearer " and an issued token.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

public class ApiServer : IDisposable
{
    HttpListener _listener = new HttpListener();
    readonly HashSet<string> _issued = new HashSet<string>(); // only the listener thread uses it
    public int Port { get; private set; }

    public static ApiServer Start(int port)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        var s = new ApiServer { Port = port };
        s._listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        s._listener.Start();
        new Thread(s.Loop) { IsBackground = true }.Start();
        return s;
    }

    void Loop()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = _listener.GetContext(); } catch { return; }
            try { Handle(ctx); } catch { } finally { ctx.Response.Close(); }
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        var res = ctx.Response;
        var path = req.Url.AbsolutePath;
        if (req.HttpMethod == "POST" && path == "/api/auth/gametoken")
        {
            string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
            if (!HasCreds(body)) { res.StatusCode = 401; return; }
            string token = Guid.NewGuid().ToString("N");
            _issued.Add(token);
            var bytes = Encoding.UTF8.GetBytes(token);
            res.ContentType = "text/plain";
            res.OutputStream.Write(bytes, 0, bytes.Length);
        }
        else if (req.HttpMethod == "GET" && path == "/api/Game/ValidateLogin")
            res.StatusCode = req.Headers["Authorization"] is string auth && auth.StartsWith("Bearer ")
                && _issued.Contains(auth.Substring(7)) ? 200 : 401;
        else
            res.StatusCode = 404;
    }

    static bool HasCreds(string body)
    {
        try
        {
            var root = JsonDocument.Parse(body).RootElement;
            return Filled(root, "ClientName") && Filled(root, "ClientTokenString");
        }
        catch { return false; }
    }

    static bool Filled(JsonElement o, string name) =>
        o.ValueKind == JsonValueKind.Object && o.TryGetProperty(name, out var v)
        && v.ValueKind == JsonValueKind.String && v.GetString().Length > 0;

    public void Stop() { if (_listener.IsListening) _listener.Stop(); _listener.Close(); }
    public void Dispose() => Stop();

    static void Main(string[] args)
    {
        var s = Start(args.Length > 0 ? int.Parse(args[0]) : 0);
        Console.WriteLine($"ApiServer listening on http://127.0.0.1:{s.Port}/");
        Thread.Sleep(Timeout.Infinite);
    }
}
