/*
 * Tests the phone link and the room-server link over real sockets. Send and Receive frame packages
 * in the phone format: a 4-byte size counting the whole package, three 4-byte orders, JSON, and
 * optional file bytes after one zero byte; Receive reads the size, then the rest, and hands the
 * full buffer to UniTcpPackage.Parse. Each phone test adds a TcpModuleBehaviour to a new
 * GameObject, which listens on the host's first IPv4 address at port 17777, and in finally
 * destroys it and runs a frame so it is gone before the next test makes its own. The last test
 * checks that SocketClient reassembles a length-prefixed frame written in two pieces.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using PriviZo.TcpModule;
using UnityEngine;
using Xunit;

namespace Tests.TcpModule
{
    public class TcpModuleTests
    {
        // A package as the phone sends it: size, three orders, the JSON and, after one separator byte, the file bytes.
        private static void Send(Stream stream, int first, int second, int third, string json, byte[] data = null)
        {
            byte[] body = Encoding.UTF8.GetBytes(json);
            // With data, one 0 byte comes first: the 9 bytes of PNG-bytes make a 10-byte tail.
            byte[] tail = data == null ? new byte[0] : new byte[] { 0 }.Concat(data).ToArray();
            // The size includes its own 4 bytes and the three orders: {"DeviceName":"phone"} is 22
            // bytes, so with no data the size is 16 + 22 = 38. BitConverter writes all four ints
            // in the machine's byte order.
            int size = 16 + body.Length + tail.Length;
            byte[] package = BitConverter.GetBytes(size).Concat(BitConverter.GetBytes(first)).Concat(BitConverter.GetBytes(second))
                .Concat(BitConverter.GetBytes(third)).Concat(body).Concat(tail).ToArray();
            stream.Write(package, 0, package.Length);
        }

        private static UniTcpPackage Receive(NetworkStream stream)
        {
            byte[] size = new byte[4];
            Read(stream, size, 0, 4);
            byte[] package = new byte[BitConverter.ToInt32(size, 0)];
            // Parse takes the whole package, so the size bytes are copied to its start and the
            // rest is read after them.
            Array.Copy(size, package, 4);
            Read(stream, package, 4, package.Length - 4);
            UniTcpPackage parsed = new UniTcpPackage();
            parsed.Parse(package, package.Length);
            return parsed;
        }

        private static void Read(NetworkStream stream, byte[] buffer, int offset, int count)
        {
            // NetworkStream.Read can return fewer bytes than asked, so it loops until count is
            // met.
            while (count > 0)
            {
                int read = stream.Read(buffer, offset, count);
                // 0 means the peer closed the link; failing here stops an endless loop. A read
                // past ReadTimeout throws instead.
                Assert.True(read > 0);
                offset += read;
                count -= read;
            }
        }

        private static JObject Json(UniTcpPackage package)
        {
            // Trailing NUL characters are stripped before parsing.
            return JObject.Parse(Encoding.UTF8.GetString(package.JsonData).TrimEnd('\0'));
        }

        [Fact]
        public void ThePhoneSignsOnAndSendsAFileThatIsSavedWhole()
        {
            // The scene object holding the phone link, on this machine's first IPv4 address, port 17777.
            GameObject host = new GameObject("TcpModule");
            host.AddComponent<TcpModuleBehaviour>();
            bool connected = false;
            FilePackage received = null;
            TcpModuleBehaviour.TcpModuleI.AddClientConnectedListener(() => connected = true);
            TcpModuleBehaviour.TcpModuleI.AddTransferFileEndListener(file => received = file);
            IPAddress address = Dns.GetHostAddresses(Dns.GetHostName()).First(ip => ip.AddressFamily == AddressFamily.InterNetwork);
            byte[] photo = Encoding.ASCII.GetBytes("PNG-bytes");
            // The header sent with each of the three file packages; File_Size matches the 9 photo
            // bytes.
            string header = "{\"File_CRC\":4242,\"File_name\":\"photo.png\",\"File_Size\":" + photo.Length + ",\"task_id\":\"t1\"}";
            try
            {
                using (TcpClient phone = new TcpClient())
                {
                    phone.Connect(address, 17777);
                    NetworkStream stream = phone.GetStream();
                    // Reads past 10 s throw, so a missing reply fails the test instead of hanging
                    // it.
                    stream.ReadTimeout = 10000;

                    // Sign-on with orders 1, 1, 1; the reply has FirstOrder 1, and the connected
                    // listener has run by the time it is read.
                    Send(stream, 1, 1, 1, "{\"DeviceName\":\"phone\"}");
                    UniTcpPackage logon = Receive(stream);
                    Assert.Equal(1, logon.FirstOrder);
                    Assert.True(connected);

                    // The file packages all use orders 9 and 2; third orders 5, 3 and 2 (header,
                    // data, end) are answered with 6, 8 and 9.
                    Send(stream, 9, 2, 5, header);
                    Assert.Equal(6, Receive(stream).ThirdOrder);
                    Send(stream, 9, 2, 3, header, photo);
                    UniTcpPackage dataReply = Receive(stream);
                    Assert.Equal(8, dataReply.ThirdOrder);
                    // Receive_Pos counts the bytes received: all 9.
                    Assert.Equal(photo.Length, (int)Json(dataReply)["Receive_Pos"]);
                    Send(stream, 9, 2, 2, header);
                    UniTcpPackage endReply = Receive(stream);
                    Assert.Equal(9, endReply.ThirdOrder);
                    Assert.True((bool)Json(endReply)["Recevie_bSucessful"]);
                }

                // The transfer's end is told to the listeners after the phone's answer.
                for (int wait = 0; received == null && wait < 500; wait++)
                {
                    System.Threading.Thread.Sleep(10);
                }
                Assert.Equal("photo.png", received.File_name);
                // The saved file holds exactly the bytes sent.
                Assert.Equal(photo, File.ReadAllBytes(received.File_Path));
            }
            finally
            {
                UnityEngine.Object.Destroy(host);
                // Destroy takes effect at the frame's end, so a frame is run to finish it.
                PlayerLoopHost.RunFrame();
                if (received != null)
                {
                    // The saved file's whole folder is removed.
                    Directory.Delete(Path.GetDirectoryName(received.File_Path), true);
                }
            }
        }

        [Fact]
        public void ThePhoneLinkMadeAgainAnswersEachPackageOnce()
        {
            // The scene object is made, let go and made again, as when its scene is loaded a second time.
            GameObject first = new GameObject("TcpModule");
            first.AddComponent<TcpModuleBehaviour>();
            UnityEngine.Object.Destroy(first);
            // The frame completes the first module's destruction before the second one is made.
            PlayerLoopHost.RunFrame();
            GameObject host = new GameObject("TcpModule");
            host.AddComponent<TcpModuleBehaviour>();
            int connected = 0;
            // Kept in a variable so the same delegate can be removed in finally.
            UnityEngine.Events.UnityAction count = () => connected++;
            TcpModuleBehaviour.TcpModuleI.AddClientConnectedListener(count);
            IPAddress address = Dns.GetHostAddresses(Dns.GetHostName()).First(ip => ip.AddressFamily == AddressFamily.InterNetwork);
            try
            {
                using (TcpClient phone = new TcpClient())
                {
                    phone.Connect(address, 17777);
                    NetworkStream stream = phone.GetStream();
                    stream.ReadTimeout = 10000;
                    Send(stream, 1, 1, 1, "{\"DeviceName\":\"phone\"}");
                    Assert.Equal(1, Receive(stream).FirstOrder);
                    // Gives any second answer to the one sign-on 300 ms to raise the listener
                    // again before the count is checked.
                    System.Threading.Thread.Sleep(300);
                    Assert.Equal(1, connected);
                }
            }
            finally
            {
                // Removed before the module is destroyed, so this counter does not outlive the
                // test.
                TcpModuleBehaviour.TcpModuleI.RemoveClientConnectedListener(count);
                UnityEngine.Object.Destroy(host);
                PlayerLoopHost.RunFrame();
            }
        }

        [Fact]
        public void APhoneWhosePackageHasComeInPartLeavesAnotherPhonesSignOnWhole()
        {
            GameObject host = new GameObject("TcpModule");
            host.AddComponent<TcpModuleBehaviour>();
            IPAddress address = Dns.GetHostAddresses(Dns.GetHostName()).First(ip => ip.AddressFamily == AddressFamily.InterNetwork);
            try
            {
                using (TcpClient first = new TcpClient())
                using (TcpClient second = new TcpClient())
                {
                    first.Connect(address, 17777);
                    second.Connect(address, 17777);
                    NetworkStream stream = second.GetStream();
                    stream.ReadTimeout = 10000;
                    // The first phone's control message, of which only the start has come yet.
                    MemoryStream control = new MemoryStream();
                    // Built in memory: 16 + 17 JSON bytes = 33, of which only the first 20 are
                    // sent, so the module has the size but not the whole package.
                    Send(control, 2, 11, 3, "{\"Action\":\"next\"}");
                    first.GetStream().Write(control.ToArray(), 0, 20);
                    // Gives the module time to read the partial package before the second phone
                    // signs on.
                    System.Threading.Thread.Sleep(300);

                    Send(stream, 1, 1, 1, "{\"DeviceName\":\"phone\"}");

                    // The second phone's sign-on is answered despite the first phone's unfinished
                    // package.
                    Assert.Equal(1, Receive(stream).FirstOrder);
                }
            }
            finally
            {
                UnityEngine.Object.Destroy(host);
                PlayerLoopHost.RunFrame();
            }
        }

        [Fact]
        public void ARoomServerMessageThatComesInTwoPiecesIsQueuedWhole()
        {
            // The room server's frame: a 4-byte big-endian length, then the protobuf body.
            byte[] body = Encoding.ASCII.GetBytes("a room server message");
            // The 21-byte body behind a big-endian 4-byte length: 25 bytes in all.
            byte[] frame = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(body.Length)).Concat(body).ToArray();
            // Port 0 lets the system pick a free port, read back from LocalEndpoint.
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            try
            {
                // The room server link as RoomServerManager makes it: connected from the connection info, its queue drained each frame.
                SocketClient client = new SocketClient();
                client.AsynConnect(new RoomConnectionInfo { ip = "127.0.0.1", port = ((IPEndPoint)server.LocalEndpoint).Port.ToString() });
                using (TcpClient room = server.AcceptTcpClient())
                {
                    // First piece: the 4 length bytes and 6 body bytes.
                    room.GetStream().Write(frame, 0, 10);
                    // The pause makes it likely that the pieces arrive in separate reads.
                    System.Threading.Thread.Sleep(300);
                    // Second piece: the remaining 15 bytes.
                    room.GetStream().Write(frame, 10, frame.Length - 10);
                    // Polls every 10 ms, at most 500 times, about 5 s.
                    for (int wait = 0; client.MessageQueue.Count == 0 && wait < 500; wait++)
                    {
                        System.Threading.Thread.Sleep(10);
                    }

                    // The two pieces yield exactly one queued message.
                    SocketClient.Message message = Assert.Single(client.MessageQueue);
                    // Its first Length bytes hold the whole frame, length prefix included.
                    Assert.Equal(frame, message.Data.Take(message.Length).ToArray());
                    // Closed before the room closes the link, so the close does not meet the receive thread's.
                    client.Dispose();
                }
            }
            finally
            {
                // Stops listening whether or not the test passed.
                server.Stop();
            }
        }
    }
}
