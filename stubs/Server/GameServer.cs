// Stand-in for the game's server: a small HTTP server on 127.0.0.1 that answers the client's php requests from an in-memory World.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GalroVo;

namespace Server
{
    public class GameServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> requests = new List<string>();
        private readonly Dictionary<string, Func<string[], string>> handlers = new Dictionary<string, Func<string[], string>>();
        private Thread thread;

        public string Url { get; private set; }
        public World World { get; set; }
        public string VersionOverride { get; set; }

        /// <summary>
        /// Each request received, as "php path` decoded body". A copy, taken under the lock that
        /// each request is answered under.
        /// </summary>
        public List<string> Requests
        {
            get
            {
                lock (requests)
                {
                    return new List<string>(requests);
                }
            }
        }

        public static GameServer Start()
        {
            GameServer server = new GameServer();
            server.World = World.Load(Path.Combine(AppContext.BaseDirectory, "world.txt"), Path.Combine(AppContext.BaseDirectory, "port.txt"));
            server.Register();

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            server.listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            server.listener.Start();
            server.Url = string.Format("http://127.0.0.1:{0}/ShipTycoon/", port);
            server.thread = new Thread(server.Serve);
            server.thread.IsBackground = true;
            server.thread.Start();
            return server;
        }

        public void Stop()
        {
            try
            {
                listener.Stop();
                listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Register()
        {
            new LoginHandlers(this).Register(handlers);
            new CompanyHandlers(this).Register(handlers);
            new ShipHandlers(this).Register(handlers);
            new PortHandlers(this).Register(handlers);
            new AllianceHandlers(this).Register(handlers);
        }

        private void Serve()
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
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string reply;
            try
            {
                string path = context.Request.Url.AbsolutePath.TrimStart('/');
                if (path.StartsWith("ShipTycoon/", StringComparison.OrdinalIgnoreCase))
                {
                    path = path.Substring("ShipTycoon/".Length);
                }
                string form;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    form = reader.ReadToEnd();
                }
                string body = DecodeBody(form);
                lock (requests)
                {
                    requests.Add(path + "` " + body);
                    reply = Handle(path, body);
                }
            }
            catch (Exception e)
            {
                reply = "server_error " + e.Message;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            try
            {
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.OutputStream.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The form is "tgl=value"; the value may be URL-encoded. Base64 holds no spaces, so a
        /// space from form decoding is turned back into '+'.
        /// </summary>
        private static string DecodeBody(string form)
        {
            string value = string.Empty;
            foreach (string pair in form.Split('&'))
            {
                if (pair.StartsWith("tgl="))
                {
                    value = pair.Substring(4);
                }
            }
            value = Uri.UnescapeDataString(value).Replace(' ', '+');
            if (value.Length == 0)
            {
                return string.Empty;
            }
            return TGEncode.Decode(value);
        }

        /// <summary>
        /// Answers a decoded body for a php path; the fields are the body split on "` ".
        /// </summary>
        private string Handle(string path, string body)
        {
            Func<string[], string> handler;
            if (!handlers.TryGetValue(path, out handler))
            {
                return "unknown_request";
            }
            return handler(body.Length == 0 ? new string[0] : body.Split(new string[] { "` " }, StringSplitOptions.None));
        }
    }
}
