/*
 * Gives tests a real HTTP endpoint on the loopback address: the constructor claims a free port,
 * starts an HttpListener there and runs Serve on a pool thread. Serve answers every request with
 * Reply and stores its method, raw URL, headers and body in public fields, keeping only the latest
 * request. Dispose closes the listener, which ends the loop.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace TallaVo.POP.OpenAPI.Tests
{
    /// <summary>
    /// An HTTP server on 127.0.0.1 at a free port that records the last request and answers with
    /// the body a test sets.
    /// </summary>
    class LoopbackServer : IDisposable
    {
        private HttpListener listener = new HttpListener();

        public String Url;
        public String Reply = "";
        public String Method;
        public String RawUrl;
        public NameValueCollection Headers;
        public byte[] Body;

        public LoopbackServer()
        {
            // Port 0 lets the system choose an unused port; the probe is stopped at once so
            // HttpListener can take it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Closing the listener makes this wait fail, which ends the loop.
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                MemoryStream body = new MemoryStream();
                // The whole body is read before replying, so Body always holds the complete
                // request.
                context.Request.InputStream.CopyTo(body);
                Method = context.Request.HttpMethod;
                RawUrl = context.Request.RawUrl;
                Headers = context.Request.Headers;
                Body = body.ToArray();

                // Reply is read per request, so a test can change it between calls.
                byte[] reply = Encoding.UTF8.GetBytes(Reply);
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
