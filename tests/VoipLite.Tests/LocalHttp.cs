using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace VoipLite.Tests
{
    /// <summary>
    /// A one-shot HTTP server on 127.0.0.1 for tests: answers each request with the body that
    /// <paramref name="respond"/> gives for the request line, and records the request lines.
    /// Used as the program's proxy, it also takes CONNECT tunnels for https hosts and answers
    /// inside them with a self-signed certificate (the program accepts any in stage and alpha).
    /// </summary>
    public sealed class LocalHttp : IDisposable
    {
        private readonly TcpListener _listener = new(IPAddress.Loopback, 0);
        private readonly Func<string, (int status, byte[] body)> _respond;
        public List<string> RequestLines { get; } = new();
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;
        public string Url => $"http://127.0.0.1:{Port}";

        public LocalHttp(Func<string, (int, byte[])> respond)
        {
            _respond = respond;
            _listener.Start();
            _ = Task.Run(AcceptLoop);
        }

        public static LocalHttp Json(string json) => new(_ => (200, Encoding.UTF8.GetBytes(json)));

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        private static readonly Lazy<X509Certificate2> _certificate = new(() =>
        {
            using var rsa = RSA.Create(2048);
            var request = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        });

        private void Serve(TcpClient client)
        {
            using (client)
                Serve(client.GetStream());
        }

        private void Serve(Stream stream)
        {
            using (stream)
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string requestLine = reader.ReadLine() ?? "";
                int contentLength = 0;
                string line;
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        contentLength = int.Parse(line[15..].Trim());
                if (requestLine.StartsWith("CONNECT"))
                {
                    stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                    var tunnel = new SslStream(stream);
                    tunnel.AuthenticateAsServer(_certificate.Value);
                    Serve(tunnel);
                    return;
                }
                var body = new char[contentLength];
                for (int read = 0; read < contentLength;)
                    read += reader.Read(body, read, contentLength - read);
                lock (RequestLines)
                    RequestLines.Add(requestLine + (contentLength > 0 ? "\n" + new string(body) : ""));
                var (status, bytes) = _respond(requestLine);
                var head = Encoding.ASCII.GetBytes($"HTTP/1.1 {status} X\r\nContent-Type: application/json\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n");
                stream.Write(head);
                stream.Write(bytes);
            }
        }

        /// <summary>
        /// Waits (10 s at most) until <paramref name="count"/> requests whose line names the path have
        /// come in, so that a request the program sends on its own ends before the test does.
        /// </summary>
        public void WaitForRequests(string path, int count = 1)
        {
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
                lock (RequestLines)
                    if (RequestLines.Count(l => l.Contains(path)) >= count)
                        return;
        }

        /// <summary>Makes this server the program's HTTP proxy until the result is disposed.</summary>
        public IDisposable AsProgramProxy()
        {
            var saved = VoipLiteUtilities.Models.Network.HttpRequest.ProxyInfomation;
            VoipLiteUtilities.Models.Network.HttpRequest.ProxyInfomation = new VoipLiteTransport.Services.ProxyInfo
                { ProxyServer = Url, ProxyType = VoipLiteTransport.Services.ProxyInfo.ProxyTypeEnum.HTTP };
            return new Restore(() => VoipLiteUtilities.Models.Network.HttpRequest.ProxyInfomation = saved);
        }

        private sealed class Restore(Action restore) : IDisposable
        {
            public void Dispose() => restore();
        }

        public void Dispose() => _listener.Stop();
    }
}
