/*
 * Checks that the network monitor reports losing and then regaining the network, using an HTTP
 * checker aimed at a local server whose answer the test flips from 500 to 200. Serve picks a free
 * port and answers requests on a background thread. RunFramesUntil pumps the player loop so the
 * checker's timed requests get to run. The changes are collected in order, so the final assertion
 * sees each transition exactly once.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PriviZo.NetMonitor;
using UnityEngine;
using Xunit;

namespace Tests.NetMonitor
{
    public class NetMonitorTests
    {
        /// <summary>
        /// A server on this machine that answers every request with the status asked at the time, until it is stopped.
        /// </summary>
        public static HttpListener Serve(Func<int> status, out string url)
        {
            // Port 0 lets the system choose a free port; the probe is stopped at once so the
            // HttpListener can claim that port through its prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            url = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(() =>
            {
                // GetContext throws once the listener is stopped, which ends the loop and lets the
                // background thread end without an error.
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        // The status delegate is called on every request, so the test changes
                        // later answers just by changing the captured variable.
                        context.Response.StatusCode = status();
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        /// <summary>
        /// Runs frames at about the real pace (the checkers wait in game time for real requests) until done or 5 s.
        /// </summary>
        public static void RunFramesUntil(Func<bool> done)
        {
            // 250 passes of 20 ms give the 5 s cap; done is checked before each frame, so a
            // condition that already holds runs no frame.
            for (int i = 0; i < 250 && !done(); i++)
            {
                Thread.Sleep(20);
                PlayerLoopHost.RunFrame();
            }
        }

        [Fact]
        public void HttpCheckerFollowsTheServerGoingWrongAndRight()
        {
            int status = 500;
            string url;
            HttpListener server = Serve(() => status, out url);
            var changes = new List<bool>();
            Action<bool> onChanged = changes.Add;
            global::PriviZo.NetMonitor.NetMonitor monitor = NetMonitorSingleton.Instance;
            monitor.OnNetChanged += onChanged;

            monitor.CreateChecker(new HttpClientCheckerFactory(new List<string> { url }, 0.2f));
            RunFramesUntil(() => changes.Count == 1);
            Assert.False(monitor.HasNetwork);
            // The server switches to 200 only after the first change has been seen, which keeps
            // the two transitions apart and yields exactly false, then true.
            status = 200;
            RunFramesUntil(() => changes.Count == 2);
            monitor.OnNetChanged -= onChanged;
            server.Stop();

            Assert.True(monitor.HasNetwork);
            Assert.Equal(new[] { false, true }, changes);
        }
    }
}
