/*
 * Runs a local HTTP server for tests. The constructor picks a free port, starts an HttpListener on
 * it and launches a background accept loop, and each request is handled on its own task. Answer
 * stores a line per path in Seen and replies from Files or with an echo. Dispose closes the
 * listener, which ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Game.Tests
{
    /// <summary>
    /// An HTTP server on 127.0.0.1 that records what it is sent: /files/&lt;name&gt; serves Files,
    /// /slow answers after 3 s, /missing is 404, anything else echoes the method and body.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        /// <summary>
        /// Keyed by path, so a later request to the same path replaces the earlier entry. Each
        /// value reads method|content type|body.
        /// </summary>
        public readonly ConcurrentDictionary<string, string> Seen = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Keyed by the name that follows /files/.
        /// </summary>
        public readonly ConcurrentDictionary<string, byte[]> Files = new ConcurrentDictionary<string, byte[]>();
        private readonly HttpListener listener = new HttpListener();

        public TestServer()
        {
            Url = "http://127.0.0.1:" + FreePort();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; }

        public static int FreePort()
        {
            // Binding port 0 makes the OS assign a port, which is read and then released for the
            // HttpListener to use.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Once Dispose closes the listener this call throws, and the loop returns.
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                // Each request runs on its own task, so a /slow reply does not hold up other
                // requests.
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            Seen[path] = context.Request.HttpMethod + "|" + context.Request.ContentType + "|" + body;
            // The echo is the default reply; the branches below either replace it or only change
            // the status.
            byte[] reply = Encoding.UTF8.GetBytes("echo:" + context.Request.HttpMethod + ":" + body);
            if (path == "/slow")
            {
                Thread.Sleep(3000);
            }
            else if (path.StartsWith("/files/"))
            {
                // Substring(7) drops the 7 characters of /files/. An unknown name gets 404 with an
                // empty body.
                if (!Files.TryGetValue(path.Substring(7), out reply))
                {
                    context.Response.StatusCode = 404;
                    reply = new byte[0];
                }
            }
            else if (path == "/missing")
            {
                // /missing keeps the echo body but returns status 404.
                context.Response.StatusCode = 404;
            }
            // A failed write or close is ignored, so the request task ends without an unobserved
            // exception.
            try
            {
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
