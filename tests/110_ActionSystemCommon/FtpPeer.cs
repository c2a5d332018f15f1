/*
 * Starts a TCP listener on loopback and accepts clients on a background thread, serving each one
 * on its own thread. A session keeps its own working folder and its current passive data listener.
 * Each command line is split into command and argument, the argument is resolved against the
 * working folder and then mapped under the root folder. A PASV sets up the listener that the next
 * LIST, NLST, RETR or STOR accepts exactly once through Transfer. Dispose stops the main listener,
 * which ends the accept loop.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests.ActionSystemCommonParts
{
    // A small FTP server over a folder on 127.0.0.1 (passive mode): the commands .NET's FtpWebRequest sends for logins,
    // listings, sizes, downloads, uploads and new folders.
    public sealed class FtpPeer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly string root;
        private readonly string password;

        public FtpPeer(string root, int port, string password)
        {
            this.root = root;
            this.password = password;
            // Port 0 lets the system pick a free port, and Port reports the one actually chosen.
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            // A background thread does not keep the process alive after the tests end.
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Dispose()
        {
            // Stopping makes the pending AcceptTcpClient throw, which Accept catches to end its
            // loop. Sessions already running are not closed by this.
            listener.Stop();
        }

        private void Accept()
        {
            try
            {
                // This loop ends only through one of the exceptions caught below.
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                Action<string> reply = line => { byte[] b = Encoding.ASCII.GetBytes(line + "\r\n"); stream.Write(b, 0, b.Length); };
                string cwd = "/";
                TcpListener data = null;
                reply("220 ready");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // For "RETR scene.3dp" the command is RETR and the argument is scene.3dp. A
                    // line with no space gets an empty argument.
                    string cmd = line.Split(' ')[0].ToUpperInvariant();
                    string arg = line.Length > cmd.Length ? line.Substring(cmd.Length + 1) : "";
                    // A relative argument is joined to the working folder. With cwd "/map/user1"
                    // and argument "Scene1" this gives "/map/user1/Scene1". TrimEnd avoids "//"
                    // when cwd is "/".
                    string path = arg.StartsWith("/") ? arg : cwd.TrimEnd('/') + "/" + arg;
                    string local = Path.Combine(root, path.Trim('/'));
                    switch (cmd)
                    {
                        case "USER": reply("331 password"); break;
                        // Any user name is accepted; only the password is compared.
                        case "PASS": reply(arg == password ? "230 logged in" : "530 refused"); break;
                        case "PWD": reply("257 \"" + cwd + "\""); break;
                        case "CWD":
                            // The working folder changes only when the target folder exists under
                            // the root, and a missing one gives 550.
                            if (Directory.Exists(local)) { cwd = path; reply("250 ok"); } else reply("550 no folder");
                            break;
                        case "PASV":
                            data = new TcpListener(IPAddress.Loopback, 0);
                            data.Start();
                            int p = ((IPEndPoint)data.LocalEndpoint).Port;
                            // The port is sent as its high and low bytes. For port 50000 that is
                            // 195,80, since 195 × 256 + 80 = 50000.
                            reply("227 Entering Passive Mode (127,0,0,1," + (p >> 8) + "," + (p & 255) + ")");
                            break;
                        case "SIZE":
                            if (File.Exists(local)) reply("213 " + new FileInfo(local).Length); else reply("550 no file");
                            break;
                        case "NLST":
                        case "LIST":
                            // With no argument, or only an option such as "-l", the working folder
                            // is listed; otherwise the resolved path is.
                            string dir = arg.Length == 0 || arg.StartsWith("-") ? Path.Combine(root, cwd.Trim('/')) : local;
                            // NLST sends bare names. LIST sends Unix-style lines with a fixed size
                            // and date, marking folders with a leading d.
                            var entries = Directory.GetFileSystemEntries(dir).Select(e => cmd == "NLST" ? Path.GetFileName(e)
                                : (Directory.Exists(e) ? "drwxr-xr-x" : "-rw-r--r--") + " 1 ftp ftp 0 Jan 1 00:00 " + Path.GetFileName(e));
                            Transfer(data, reply, s => { byte[] b = Encoding.ASCII.GetBytes(string.Join("\r\n", entries) + "\r\n"); s.Write(b, 0, b.Length); });
                            break;
                        case "RETR":
                            // A missing file is rejected before the data connection is accepted.
                            if (!File.Exists(local)) { reply("550 no file"); break; }
                            Transfer(data, reply, s => { byte[] b = File.ReadAllBytes(local); s.Write(b, 0, b.Length); });
                            break;
                        case "STOR":
                            // STOR copies until the client closes the data connection.
                            Transfer(data, reply, s => { using (var f = File.Create(local)) s.CopyTo(f); });
                            break;
                        case "MKD": Directory.CreateDirectory(local); reply("257 \"" + path + "\" created"); break;
                        // Returning ends the session, and the using blocks close the stream and
                        // the client.
                        case "QUIT": reply("221 bye"); return;
                        case "TYPE":
                        case "OPTS":
                        case "SYST":
                        // SYST gets "215 UNIX". TYPE, OPTS and any unknown command just get "200
                        // ok".
                        default: reply(cmd == "SYST" ? "215 UNIX" : "200 ok"); break;
                    }
                }
            }
        }

        /// <summary>
        /// Needs a PASV earlier in the session. Each data listener serves one connection and is
        /// then stopped, so every transfer needs a new PASV.
        /// </summary>
        private static void Transfer(TcpListener data, Action<string> reply, Action<Stream> body)
        {
            reply("150 opening data connection");
            using (TcpClient conn = data.AcceptTcpClient())
            using (NetworkStream s = conn.GetStream())
            {
                body(s);
            }
            data.Stop();
            // 226 is sent only after the data connection is closed, so the client has received all
            // the data before it sees the reply.
            reply("226 done");
        }
    }
}
