// Stand-in for the game's own server (revision number and clock), served on loopback with HttpListener.
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
    public class LocalGameServer
    {
        public string Version = "1";
        public double ClockOffsetSeconds;

        private HttpListener _listener;

        public string BaseUrl { get; private set; }

        public int Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            BaseUrl = "http://127.0.0.1:" + port + "/";
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Task.Run(() => Serve(_listener));
            return port;
        }

        public void Stop()
        {
            _listener.Close();
        }

        private async Task Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception)
                {
                }
            }
        }

        // GET /ver: the revision number (the text it was given); GET /: the server's clock in epoch milliseconds.
        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string text = null;
            if (path == "/ver")
                text = Version;
            else if (path == "/")
                text = ((long)(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + ClockOffsetSeconds * 1000)).ToString(CultureInfo.InvariantCulture);

            var response = context.Response;
            if (text == null)
            {
                response.StatusCode = 404;
            }
            else
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                response.ContentType = "text/plain";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            response.Close();
        }
    }
}
