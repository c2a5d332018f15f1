using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using SylaTec;
using UnityEngine;
using Xunit;

namespace Tests.SylaTec
{
    // A private resource's download (PrivateResourcesManager.StartDownload's DownloadRequest) whose server cannot be
    // reached: the caller is told it ended, with the error counted, so its download slot is freed.
    public class DownloadRequestTests
    {
        [Fact]
        public void ADownloadWhoseServerCannotBeReachedEndsWithAnError()
        {
            // A port that was free a moment ago: the connection is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            DownloadArgs completed = null;
            var args = new DownloadArgs
            {
                identifier = "r1",
                url = "http://127.0.0.1:" + port + "/r1.zip",
                savePath = Path.Combine(Path.GetTempPath(), "download-" + Guid.NewGuid().ToString("N"), "r1.zip"),
                OnDownloadCompleted = a => completed = a,
            };
            args.DownloadRequest = new DownloadRequest(args);
            args.DownloadRequest.Start();
            for (Stopwatch clock = Stopwatch.StartNew(); completed == null && clock.Elapsed < TimeSpan.FromSeconds(20);)
            {
                PlayerLoopHost.RunFrame();
            }

            Assert.Same(args, completed);
            Assert.True(args.DownloadRequest.IsError());
            Assert.Equal(1, args.DownloadRequest.ErrorCount);
        }
    }
}
