// Stand-in for the regional lot-stock service: the lots of a data file (see lotti.json) over HttpListener (loopback only).
// GET <path>?name=value&...: the lots whose field name holds value, for every parameter, as a JSON array.
// Basic authentication with the data file's user and password; anything else gets 401 and a JSON body.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Fhir
{
    public class LotServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly JObject _data;

        public int Port { get; }
        public string BaseUrl => "http://127.0.0.1:" + Port + "/";
        public string Path => (string)_data["path"];
        public int Count => ((JArray)_data["lots"]).Count;

        public LotServer(int port, string dataFile)
        {
            Port = port;
            _data = JObject.Parse(File.ReadAllText(dataFile));
            _listener.Prefixes.Add(BaseUrl);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "LotServer" }.Start();
        }

        public void Stop()
        {
            if (_listener.IsListening) _listener.Stop();
            _listener.Close();
        }

        public void Dispose() => Stop();

        private static string Refusal(int status, string error, string message) =>
            new JObject { ["status"] = status, ["error"] = error, ["message"] = message }.ToString(Formatting.None);

        private void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); } catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            int status = 200;
            string body;
            if (!Authorized(req.Headers["Authorization"]))
            {
                status = 401;
                body = Refusal(status, "Unauthorized", "Wrong user or password");
                ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"lotti\"");
            }
            else if (req.HttpMethod != "GET" || req.Url.AbsolutePath != Path)
            {
                status = req.HttpMethod != "GET" ? 405 : 404;
                body = Refusal(status, status == 405 ? "Method Not Allowed" : "Not Found", req.HttpMethod + " " + req.Url.AbsolutePath);
            }
            else
            {
                var query = req.QueryString;
                var lots = ((JArray)_data["lots"]).Children<JObject>()
                    .Where(lot => query.AllKeys.All(name => name != null && (string)lot[name] == query[name]));
                body = new JArray(lots).ToString(Formatting.None);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        private bool Authorized(string header)
        {
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return false;
            string pair;
            try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())); } catch (FormatException) { return false; }
            return pair == (string)_data["user"] + ":" + (string)_data["password"];
        }
    }
}
