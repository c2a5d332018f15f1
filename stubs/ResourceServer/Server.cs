// Stands in for the resource platform's servers (they can't be had): one HTTP server on 127.0.0.1 that answers the requests the
// program sends to the NDR resource repository (Repository: resource infos, search, create/update/delete, upload addresses),
// the CS content server (ContentStore: files uploaded and served), the UC sign-in (SignIn, under /uc/) and the scene/theme
// config service (SceneService, under /v0.1/visitor/), storing real files in the folder it is given.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace ResourceServer
{
    public sealed class Server
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Repository repository;
        private readonly ContentStore content;
        private readonly SignIn signIn;
        private readonly LogStore logs;
        private readonly SceneService scenes;

        private Server(string root, int port)
        {
            Root = root;
            Url = "http://127.0.0.1:" + port;
            repository = new Repository(Path.Combine(root, "assets"), Path.Combine(root, "categories"));
            content = new ContentStore(Path.Combine(root, "files"));
            logs = new LogStore(Path.Combine(root, "logs"));
            scenes = new SceneService(root);
            signIn = new SignIn(Path.Combine(root, "users.json"));
            listener.Prefixes.Add(Url + "/");
        }

        /// <summary>
        /// The server's address, e.g. http://127.0.0.1:8090 (the NdrHost and CsHost of the program's config; the UC host is
        /// this address + /uc).
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// The folder of what it serves and stores: assets/{id}.json (resource infos), files/... (content), categories/{code}.json.
        /// </summary>
        public string Root { get; private set; }

        /// <summary>
        /// A line for each request answered (method, address, status, and the user whose MAC signature it carried).
        /// </summary>
        public event Action<string> Logged;

        /// <summary>
        /// Starts serving root on port (0: a free port).
        /// </summary>
        public static Server Start(string root, int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Directory.CreateDirectory(root);
            Server server = new Server(root, port);
            server.listener.Start();
            Thread thread = new Thread(server.Listen);
            thread.IsBackground = true;
            thread.Start();
            return server;
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            Exchange exchange = new Exchange(context);
            try
            {
                string path = exchange.Path;
                if (path.StartsWith("/uc/"))
                {
                    // The UC's versioned paths (/v0.93/tokens, /v1.0/tokens) are the same sign-in.
                    signIn.Handle(exchange, Regex.Replace(path.Substring(3), "^/v[0-9.]+/", "/"));
                }
                else if (path == "/ppt/errorLog3DPPT.php")
                {
                    logs.Handle(exchange);
                }
                else if (path.StartsWith("/v0.1/visitor/"))
                {
                    scenes.Handle(exchange, path.Substring("/v0.1/visitor".Length));
                }
                else if (path.StartsWith("/v0.1/"))
                {
                    content.Handle(exchange, path.Substring(5));
                }
                else
                {
                    repository.Handle(exchange, path, signIn, content);
                }
            }
            catch (Exception e)
            {
                exchange.Reply(500, new JObject { ["code"] = "SERVER_ERROR", ["message"] = e.Message });
            }
            Logged?.Invoke(string.Format("{0} {1} -> {2}{3}", exchange.Method, exchange.RawUrl, exchange.Status,
                exchange.SignedBy == null ? "" : " signed by " + exchange.SignedBy));
        }
    }
}
