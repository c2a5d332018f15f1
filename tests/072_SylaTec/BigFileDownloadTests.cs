/*
 * Downloads a file through the big-file manager from an HttpListener on a free loopback port,
 * served by a background thread, and checks that the saved bytes match what was sent. In the first
 * test the server writes 4096 bytes and then blocks on a ManualResetEventSlim. The test sets it
 * only once the item's downloaded count is above zero, so the second part arrives after the first
 * has been handled. The second test serves the file twice: once for the first download, and once
 * after the finished item is moved back to the downloading list and restarted. Both tests call
 * InitDownload before LoadObjects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EltaTix.ResourcesCenterData;
using PriviZo.Network.ContentManager;
using Tests.Resources;
using Xunit;

namespace Tests.SylaTec
{
    // The big-file downloads as the resource centre starts them (071 ResourcesCenterDataMgr: InitDownload, then LoadObjects
    // with the resource's urls and save paths), from a local server that sends a file in two parts.
    public class BigFileDownloadTests
    {
        [Fact]
        public void AFileStreamedInTwoBatchesIsSavedWhole()
        {
            // Each byte is the low eight bits of i * 7 + i / 256: for i = 300 that is 2100 + 1 =
            // 2101, stored as 53. The i / 256 term shifts each 256-byte block by one, so a block
            // saved in another block's place would not compare equal.
            byte[] data = Enumerable.Range(0, 20000).Select(i => (byte)(i * 7 + i / 256)).ToArray();
            // Binding port 0 makes the system pick a free loopback port; the TcpListener is
            // stopped once the port is read so the HttpListener can take it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            var firstBatchSeen = new ManualResetEventSlim();
            // The first 4 KB, then the rest once the downloader has handled them.
            var serving = new Thread(() =>
            {
                HttpListenerContext context = server.GetContext();
                // The full length goes out in the header while only 4096 bytes are written at
                // first, so the client knows 20000 bytes are coming and waits for the rest.
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, 4096);
                context.Response.OutputStream.Flush();
                firstBatchSeen.Wait(TimeSpan.FromSeconds(20));
                // The remaining 15904 bytes, from offset 4096.
                context.Response.OutputStream.Write(data, 4096, data.Length - 4096);
                context.Response.Close();
            });
            serving.Start();
            string save = Path.Combine(Path.GetTempPath(), "bigfile_" + Guid.NewGuid().ToString("N"), "model.bin");
            try
            {
                ResourcesCenterDataMgr.Instance.InitDownload();

                DownloadObjectItem item = HttpDownloadBigFileManager.Instance.LoadObjects("model", "model", Guid.NewGuid().ToString(),
                    new List<string> { "http://127.0.0.1:" + port + "/model.bin" }, new List<string> { save }, DownloadPriority.Middle,
                    "", "Model", "", null, "", false);
                // Progress above zero shows the first part reached the downloader before the
                // server is let go on.
                ResourceServerFixture.RunFramesUntil(() => item.downloaded[0] > 0);
                firstBatchSeen.Set();
                // The wait also ends on Error, so a failed download stops it and the assert
                // reports the status.
                ResourceServerFixture.RunFramesUntil(() => item.downloadStatus == DownloadStatus.Complete || item.downloadStatus == DownloadStatus.Error);

                Assert.Equal(DownloadStatus.Complete, item.downloadStatus);
                Assert.Equal(data, File.ReadAllBytes(save));
            }
            finally
            {
                // Set again here so the server thread is released even when the test fails before
                // the earlier Set; the Join is bounded so a stuck thread cannot hold the test.
                firstBatchSeen.Set();
                serving.Join(TimeSpan.FromSeconds(5));
                server.Close();
            }
        }

        [Fact]
        public void AFinishedDownloadRestartedFromTheDownloadedListIsFetchedAgain()
        {
            byte[] data = Enumerable.Range(0, 6000).Select(i => (byte)(i * 3)).ToArray();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            // The file is served once for the first download and once more for the restart.
            var serving = new Thread(() =>
            {
                // Two requests: one for the first download and one for the restart. If the second
                // never comes, server.Close in finally makes GetContext throw and the catch ends
                // the thread.
                for (int n = 0; n < 2; n++)
                {
                    try
                    {
                        HttpListenerContext context = server.GetContext();
                        context.Response.ContentLength64 = data.Length;
                        context.Response.OutputStream.Write(data, 0, data.Length);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            });
            serving.Start();
            string save = Path.Combine(Path.GetTempPath(), "bigfile_" + Guid.NewGuid().ToString("N"), "model.bin");
            try
            {
                ResourcesCenterDataMgr.Instance.InitDownload();
                DownloadObjectItem item = HttpDownloadBigFileManager.Instance.LoadObjects("model", "model", Guid.NewGuid().ToString(),
                    new List<string> { "http://127.0.0.1:" + port + "/model.bin" }, new List<string> { save }, DownloadPriority.Middle,
                    "", "Model", "", null, "", false);
                ResourceServerFixture.RunFramesUntil(() => item.downloadStatus == DownloadStatus.Complete || item.downloadStatus == DownloadStatus.Error);
                Assert.Equal(DownloadStatus.Complete, item.downloadStatus);

                // The downloaded list's retry: the item goes back to the downloading list and is restarted.
                HttpDownloadBigFileManager.Instance.RestartDownloadedToDownLoading(item);
                HttpDownloadBigFileManager.Instance.RestartObject(item);
                ResourceServerFixture.RunFramesUntil(() => item.downloadStatus == DownloadStatus.Complete || item.downloadStatus == DownloadStatus.Error);

                Assert.Equal(DownloadStatus.Complete, item.downloadStatus);
                Assert.Equal(data, File.ReadAllBytes(save));
            }
            finally
            {
                // Close comes before Join here, unlike the first test, because the thread may
                // still be blocked in GetContext waiting for a second request.
                server.Close();
                serving.Join(TimeSpan.FromSeconds(5));
            }
        }
    }
}
