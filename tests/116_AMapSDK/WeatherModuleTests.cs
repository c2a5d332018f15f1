/*
 * Checks the weather path end to end. A local HTTP listener answers one request with a canned live
 * report, and a temporary config file points the weather module at that listener. The test then
 * checks the request path and the parsed weather and report time. The other two tests drive the
 * minute scheduler in `SystemDataHelper` directly, and feed `AMapWeatherManager` a report whose
 * wind power is a bound rather than a number.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using AMapSDK;
using UnityEngine;
using Xunit;

namespace Tests.AMap
{
    public class WeatherModuleTests
    {
        /// <summary>
        /// One live report as the service sends it: status "1", a single entry in `lives`, and
        /// `reporttime` as "yyyy-MM-dd HH:mm:ss", which the tests expect back as 2024-05-01
        /// 14:30:00.
        /// </summary>
        private const string Answer = "{\"status\":\"1\",\"count\":\"1\",\"info\":\"OK\",\"infocode\":\"10000\",\"lives\":[{\"province\":\"Fujian\"," +
            "\"city\":\"Fuzhou\",\"adcode\":\"350100\",\"weather\":\"Cloudy\",\"temperature\":\"24\",\"winddirection\":\"East\"," +
            "\"windpower\":\"3\",\"humidity\":\"70\",\"reporttime\":\"2024-05-01 14:30:00\"}]}";

        [Fact]
        public void InitializeAsksTheConfiguredServiceForTheCityWeather()
        {
            // Runs one player-loop frame before the module is touched, so the frame host is
            // running when `WeatherModule.Instance` is created.
            PlayerLoopHost.RunFrame();
            // Binding to port 0 makes the OS pick a free port. The port is read back and the probe
            // is stopped so `HttpListener` can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            string asked = null;
            // Serves exactly one request, since `BeginGetContext` is called once. It stores the
            // request's path and query for the first assertion.
            server.BeginGetContext(result =>
            {
                HttpListenerContext context = server.EndGetContext(result);
                asked = context.Request.Url.PathAndQuery;
                byte[] body = Encoding.UTF8.GetBytes(Answer);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }, null);
            string dataPath = Application.dataPath;
            // The port goes into the folder name, so runs that pick different ports write to
            // different folders.
            string folder = Path.Combine(Path.GetTempPath(), "amap-" + port);
            Directory.CreateDirectory(Path.Combine(folder, "StreamingAssets/Config"));
            File.WriteAllText(Path.Combine(folder, "StreamingAssets/Config/AMapConfig.json"),
                "{\"Host\":\"http://127.0.0.1:" + port + "\",\"Version\":\"/v3/\",\"Function\":\"weather/weatherInfo?\",\"CityCode\":\"350100\",\"ExtCode\":\"base\",\"AppKey\":\"key1\"}");
            // The module reads `StreamingAssets/Config/AMapConfig.json` under
            // `Application.dataPath`, so the path is swapped here and put back in `finally`.
            Application.dataPath = folder;
            WeatherModule module = WeatherModule.Instance;
            try
            {
                module.Initialize();
                // Polls at most 500 times with 10 ms sleeps, about five seconds. Each pass runs a
                // frame so work waiting on the player loop can finish, and the loop stops once the
                // live weather is no longer empty.
                for (int i = 0; i < 500 && module.GetLiveWeather() == string.Empty; i++)
                {
                    System.Threading.Thread.Sleep(10);
                    PlayerLoopHost.RunFrame();
                }
            }
            finally
            {
                Application.dataPath = dataPath;
                UnityEngine.Object.DestroyImmediate(module.gameObject);
                server.Close();
                Directory.Delete(folder, true);
            }

            // The URL is Host, then Version and Function joined ("/v3/" + "weather/weatherInfo?"),
            // then `city`, `extensions` and `key` taken from CityCode, ExtCode and AppKey.
            Assert.Equal("/v3/weather/weatherInfo?city=350100&extensions=base&key=key1", asked);
            Assert.Equal("Cloudy", module.GetLiveWeather());
            Assert.Equal(new DateTime(2024, 5, 1, 14, 30, 0), module.GetDate());
        }

        [Fact]
        public void ScheduleFiresOncePerMinuteAtSecondZero()
        {
            SystemDataHelper.Init();
            // Tomorrow at 09:15:00 is always in the future and falls on second zero of its minute.
            DateTime minute = DateTime.Now.Date.AddDays(1).AddHours(9).AddMinutes(15);

            // A time five seconds in the past is never ready.
            Assert.False(SystemDataHelper.IsTimeReady(DateTime.Now.AddSeconds(-5)));
            Assert.True(SystemDataHelper.IsTimeReady(minute));
            // The same minute fires only once: the repeat call and 09:15:59 both give false, and
            // 09:16:00 fires again.
            Assert.False(SystemDataHelper.IsTimeReady(minute));
            Assert.False(SystemDataHelper.IsTimeReady(minute.AddSeconds(59)));
            Assert.True(SystemDataHelper.IsTimeReady(minute.AddMinutes(1)));
        }

        [Fact]
        public void ALiveReportWithAWindPowerBoundKeepsItsWeatherAndTime()
        {
            try
            {
                // The service gives light wind as a bound, "≤3", not as a number.
                AMapWeatherManager.Instance.CreateAMapWeather(Answer.Replace("\"windpower\":\"3\"", "\"windpower\":\"≤3\""));

                Assert.Equal("Cloudy", AMapWeatherManager.Instance.GetLiveWeather());
                Assert.Equal(new DateTime(2024, 5, 1, 14, 30, 0), AMapWeatherManager.Instance.GetDateTime());
            }
            finally
            {
                // Feeding an empty object replaces the stored report, so the shared manager does
                // not carry this report into other tests.
                AMapWeatherManager.Instance.CreateAMapWeather("{}");
            }
        }
    }
}
