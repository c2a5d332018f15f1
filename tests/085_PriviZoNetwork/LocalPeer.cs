/*
 * Runs a minimal HTTP/1.1 server on a free loopback port, either plain or with TLS from the first
 * byte. One background thread accepts connections and starts one thread per connection. That
 * thread reads the request line, the headers and a body of Content-Length bytes, records the
 * request, and writes the Handler's reply with Connection: close. A CONNECT request is answered
 * with 200, and the request inside the tunnel is read over TLS. AsProxy points the process's
 * default web proxy at the peer until Dispose. The request list is shared between threads and
 * guarded by its own lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace Tests.PriviZoNetwork
{
    /// <summary>
    /// A local peer on 127.0.0.1 (plain HTTP, or HTTPS with a self-signed certificate that only these tests trust) that answers
    /// every request with its Handler's reply and keeps the requests it got.
    /// </summary>
    public sealed class LocalPeer : IDisposable
    {
        /// <summary>
        /// Headers compare names without case, so the Content-Length lookup matches whatever case
        /// the client sent.
        /// </summary>
        public sealed class Request
        {
            public string Method;
            public string Path;
            public string Body;
            public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        // A self-signed certificate for CN=127.0.0.1 (openssl, no password).
        private const string Pfx = "MIIJSQIBAzCCCQ8GCSqGSIb3DQEHAaCCCQAEggj8MIII+DCCA68GCSqGSIb3DQEHBqCCA6AwggOcAgEAMIIDlQYJKoZIhvcNAQcBMBwGCiqGSIb3DQEMAQMwDgQI6MRYCReSG9ICAggAgIIDaHdCBVzlK49HAcSlm0xM1JYne6E9yIzWcbtYOTGdbn0UxnxmvSH349z3SkWXPzeOw823Jgt/9CCXgTbtp878ULFQ0JrtraiA4K+iOCqzm80lFeGkyZw0rhH6xVZCCRegXlscFLe+H2NW+pB1kMFW4nxqW6fx6hVN7m+xklioV1CA6zA2wfo8RSLs9/9M3mmz0WOO+8Rjt+ECqCvruFSBNMic9T7foMFNZHSw7a0rssFHSHPp+4yCdaJeG8g9uGMH3+k2xQ3RnzWB/qDua1WhWsU5mZbTkac6QlQTf9aPLPq1Zd+duF/v/ciTdPHeHr/7+xOqTKkv1t5dGV2UGhhLJWZ3c1ABNkkfKY6eJF6AKidcOILXu1tbmJPj6GLSJ+THDA4y6Om/XfsrrVlLgvgF+dB160IGg/o89G4osLptJE+Fc6skd2vfPKzJx97anfmAmgZ23pSaPbsfFPUytTD0dWL9upkMsLhYUdYodNUv8cqgKEakjdHRWq81D9tenJOG0MiJ41hlTOLiuYo+q6T8ed6e4dQ31ReIwziWabwaXCWbJoeEV5OLLnKbLseNnnvO0Ebty/gU6Dsq/9O8VtLNb1ConV7N9EJzPK6MWr1uAKS4nixTNZk8d3yWRHkusQeeSIZ2+cQSeofQN07mRutfG9QHYniDCIMMHgqAxf0CQHv1EybcTPCkBJBb+uY9BzkicoU8oDrmwLazl4u9wNvbeTo2n8Ph8IXCOKKLICEmE0/5housn2bm+hNCB7OxF0JnT5VJxSvB7mtr6HAFZj93N0esKGswKeDM/YPy7trwIgwg92j8a2fkevp+OLlEirQg/syXOm/i3xKGaupLPHmkCcJzYZMgfCNUlm+ufT6dHt1sSVZD5FkU0nsjPYI0HX9HpflQZ+u1ufkXhG8ghovsFSxYHyK4Bikj5DAaCLIwVLM8e6FJC6IBj0ZWrGLw8OhV7DwoCySspDvXVmZDbXvPtK29lYgyKuet/0Lpa+SzAah+YpoLMRBdGCUAANwECkaf7Q/hoG34pBgi8O57OB4FMh6sJy4yk9fW4rTxaEstDHukOWJ3/eMeWVYkzi4A1UutmwMiN7amIDzeyJcdq1nguAhE1gLQHYVBB0Fgy9Sr/t0jFhGMXx4nslGcXCrGrH1mNcTblXFqyouPMIIFQQYJKoZIhvcNAQcBoIIFMgSCBS4wggUqMIIFJgYLKoZIhvcNAQwKAQKgggTuMIIE6jAcBgoqhkiG9w0BDAEDMA4ECLEFWazy+BICAgIIAASCBMh89TPUNQRPMuZcnalOT+8pdDosWkgYEs40hHROnCrARlBAsG58X+gI5qtBz/ZBVsFt11cPWoAaKOAEZtzc2fJXc1LmRGQBispVBHqtZwetNxsXRJMz9f3qqQiUJ+/vKT1YxmVRZTODcZJs3XeUyCW7UhHsL/he6zzBYW921++vZHSsBvC3fRA1ga6g+y8XS10xNew1LF3q/VWYRc7ZlmUix2lwT09ySB0qHX+CCxTnjpDhMTT0fsjr0dP8oG7fDjXLuBpMeNlr8ioStB1+zRk7Tpxexunp3tGhXWExIZclqNuGA+8aL5Rbm2/Ve1G3NIOC0CTIAT0CDhdlr8BKeHNADuozboIgdo9w0hYLz5VbFFfiZqDgnELdAIDslntGG3sohwGnptQslXsXWZguluYbPoMzBFLAI6zxLPnrxEoTA30wAS/OkEcf6R/F+MLGqZWaShDDuaMEYZbObZn2UCgGuxVqVOqzccGZjptmNTmeqyDML9m5v5YQGRPLJSmOUE32snxvm1IgYt5rAFnWaMwdxMNnLxPn5c6/eeTasQhldP1TUAVhFKBNSUSD37cF1+NgfltOesKbntmcFEKSwu1esHTex8A9yJav4vIPDpX2LUH4UHtCKBgLElzSAf6toxhBEZmkqS1LApag0XZDYzbcZfNYQ6i7NRKhX+zCznF71rkfBSwI+uQbx2iSUKSY3gpjWu6JLChjoyQfAQahloWZxPEY7L2wtq5UQFAfQ2LnpUoBGE64+/UrvAddEcZtB+bS1HjWYv8XkE2opj7vR+iOi2Jz+nz172kpbupynVSUk6AOjE6ebtajRxzpqbvoGixjXb5oyyKOppfM799Q1Z5ECG5W3nw10ZnTUNeeL7V5jUcEvQdOmZmQBKis/8827bYCryBoF3IapLFiHGNuykpi+RFyWxB8qWt0EvjxNapnuMNATxZQZF5BmVnIX+HiytR7IFcBO8F18gljbqRzqX/haI8nOVwV3zQlVp843buhu3/FUv2Eb2CmZgYTLff8PmqWITHeqvftq1VUULTrgdyVFky7wjEqpS1YP+gKgTgvUyMTczysYtRE7ThTB8FcT5eyLYp8e0F+iMY30k84mY5LNZ42EkBuseUY+z4UWChioD56bMMKe2JoWn8/mP6u33mbX8hvXF8bYFWP7JRZzwrUrT1Ts9gPbGCDM9FVMs5vrMmqy8Syb7lXa8FeKw6gyybgevzbyw0zVi1M41/PLvyS4iwZzLTxi5cWOdtfOWCZ7j9xTV3n5F+44DPh6sLULV9PlQ0S7fr7yBxqlJv8T7mPSl9ZDUGB/GwHfyfpvXveTpaylsLtsgoYCvbPHyNqyGIg1n5iCERoJ2s2WIJeXK+ZB1E6fjFWXJDCodM63CPiubH+XeZSFHA2P2DsQXV2vuqiTv0kKu0vfY9BhWAP++zwiP0PpVmkyMaZoDy9VRsmoAFc0HZrXJyIeQk03J/My7tY3otrNEArQzGOTTEo5I4e3OEkOcv80vI37/Rmoo5Ep1BISNE1Eh2OrgyggRRjfmLJP6SeiQg+Yz1jaY31JLP2GEA29aE6p/UgXLzR9B+jveK00Jy+049WkW6rgtsIKlK+lK1m4klrr9jiGPuumeiHvPq2oCRgHYwxJTAjBgkqhkiG9w0BCRUxFgQUiiGVyP2cqoa8Z5hQutKKtLIKL5gwMTAhMAkGBSsOAwIaBQAEFDpN+D2QpO3rlSCEQdexFe4W0LquBAhGspPx2quNjwICCAA=";
        /// <summary>
        /// Loaded once for the process with an empty password. Secure presents it, and the callback
        /// in Trust compares against its hash.
        /// </summary>
        private static readonly X509Certificate2 Certificate = new X509Certificate2(Convert.FromBase64String(Pfx), "");

        /// <summary>
        /// Port 0 lets the operating system choose a free port, which the constructor reads after
        /// Start.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly bool tls;
        private readonly List<Request> requests = new List<Request>();

        /// <summary>
        /// Set only by AsProxy, so Dispose puts a proxy back only if one was replaced.
        /// </summary>
        private IWebProxy previousProxy;
        private bool proxied;

        /// <summary>
        /// Has the process trust the peers' certificate (the program's own checks, set when it starts, refuse it).
        /// </summary>
        public static void Trust()
        {
            // Replaces the process-wide callback, whatever was set before. It accepts a server
            // certificate that has no policy errors or whose hash equals this peer's certificate.
            // Dispose does not undo it.
            ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, errors) =>
                errors == SslPolicyErrors.None || (cert != null && cert.GetCertHashString() == Certificate.GetCertHashString());
        }

        public LocalPeer(bool tls)
        {
            this.tls = tls;
            // Called on every construction, so each new peer sets the callback again even if the
            // program has replaced it since.
            Trust();
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // A background thread does not keep the test process alive after the tests finish.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get; }

        /// <summary>
        /// The status and body to answer a request with (404 when unset).
        /// </summary>
        public Func<Request, Tuple<int, string>> Handler { get; set; }

        public Request[] Requests
        {
            // Returns a copy made under the lock, so callers can index it while connection threads
            // keep adding requests.
            get { lock (requests) { return requests.ToArray(); } }
        }

        /// <summary>
        /// Makes the peer the process's web proxy (the system setting), so that requests to any named host reach it
        /// (HTTPS through a CONNECT tunnel); Dispose puts the previous proxy back.
        /// </summary>
        public LocalPeer AsProxy()
        {
            // The current proxy is saved before being replaced, so Dispose can put it back.
            previousProxy = WebRequest.DefaultWebProxy;
            proxied = true;
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Port);
            return this;
        }

        public void Dispose()
        {
            if (proxied)
            {
                WebRequest.DefaultWebProxy = previousProxy;
            }
            // Stopping the listener makes the pending AcceptTcpClient throw, which ends Serve.
            listener.Stop();
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    // Any accept failure ends the loop for good, and Stop relies on this.
                    return;
                }
                // Each connection gets its own thread, so a slow client never holds up the next
                // accept.
                new Thread(() => Answer(client)) { IsBackground = true }.Start();
            }
        }

        private void Answer(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    if (tls)
                    {
                        // In TLS mode the handshake runs before any request bytes are read.
                        stream = Secure(stream);
                    }
                    string[] first = ReadLine(stream).Split(' ');
                    if (first[0] == "CONNECT")
                    {
                        // The CONNECT headers are read and ignored up to the blank line. After the
                        // 200 reply the same connection carries TLS, and the real request line is
                        // read from inside it.
                        while (ReadLine(stream).Length > 0)
                        {
                        }
                        byte[] established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                        stream.Write(established, 0, established.Length);
                        stream = Secure(stream);
                        first = ReadLine(stream).Split(' ');
                    }
                    // A proxy is asked for the whole address.
                    string path = first[1].StartsWith("http://") ? new Uri(first[1]).PathAndQuery : first[1];
                    Request request = new Request { Method = first[0], Path = path };
                    for (string line = ReadLine(stream); line.Length > 0; line = ReadLine(stream))
                    {
                        int colon = line.IndexOf(':');
                        request.Headers[line.Substring(0, colon)] = line.Substring(colon + 1).Trim();
                    }
                    string length;
                    // The body length comes only from Content-Length and is 0 when the header is
                    // absent.
                    byte[] body = new byte[request.Headers.TryGetValue("Content-Length", out length) ? int.Parse(length) : 0];
                    // Read may return fewer bytes than asked for, so it is called until the whole
                    // body has arrived.
                    for (int read = 0; read < body.Length;)
                    {
                        read += stream.Read(body, read, body.Length - read);
                    }
                    request.Body = Encoding.UTF8.GetString(body);
                    // The request is recorded before the handler runs, so tests see it whatever
                    // the handler replies.
                    lock (requests)
                    {
                        requests.Add(request);
                    }
                    // Handler is copied to a local, so a test that sets it while a request is
                    // being handled cannot change it between the null check and the call.
                    Func<Request, Tuple<int, string>> handler = Handler;
                    Tuple<int, string> reply = handler == null ? Tuple.Create(404, "") : handler(request);
                    byte[] content = Encoding.UTF8.GetBytes(reply.Item2);
                    // Content-Length counts the UTF-8 bytes of the reply, not its characters, and
                    // Connection: close tells the client that each connection carries one request.
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + reply.Item1 + " X\r\nContent-Type: application/json\r\nContent-Length: "
                        + content.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(content, 0, content.Length);
                    stream.Flush();
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Authenticates as the server with this certificate, asking no client certificate,
        /// allowing TLS 1.2 only and skipping revocation checks.
        /// </summary>
        private static Stream Secure(Stream stream)
        {
            SslStream ssl = new SslStream(stream);
            ssl.AuthenticateAsServer(Certificate, false, SslProtocols.Tls12, false);
            return ssl;
        }

        /// <summary>
        /// Reads one byte at a time up to a newline or the end of the stream, dropping carriage
        /// returns. Each byte becomes one char, so only ASCII text comes back as sent, and an ended
        /// stream gives an empty line.
        /// </summary>
        private static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            for (int b = stream.ReadByte(); b >= 0 && b != '\n'; b = stream.ReadByte())
            {
                if (b != '\r')
                {
                    line.Append((char)b);
                }
            }
            return line.ToString();
        }
    }
}
