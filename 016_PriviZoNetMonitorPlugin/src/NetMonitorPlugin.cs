/*
 * Loads a JSON config from streaming assets when the module initializes and builds an HTTP checker
 * factory from its Urls and DeltaTime values. If the config cannot be loaded or parsed, it falls
 * back to a single built-in URL with an interval of 2. The chosen factory is passed to the
 * NetMonitorSingleton to create the checker.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Tomato.Modularity;
using PriviZo.NetMonitor;

namespace PriviZo.NetMonitorPlugin
{
    /// <summary>
    /// 监控网络质量
    /// </summary>
    [Module(ModuleName = "3DPPT_NetMonitor_PLUGIN", OnDemand = false)]
    public class NetMonitorPlugin : IModule
    {
        public void Initialize(object parameter)
        {
            var path = @"file://" + Path.Combine(Application.streamingAssetsPath, "Config/NetMonitor/HttpConfig.json");
            JObject jObject = GetJObject(path);

            INetCheckerFactory netCheckerFactory;
            if (jObject != null)
            {
                // A missing Urls key leaves urls null, and the factory receives it as null.
                List<string> urls = jObject["Urls"]?.ToObject<List<string>>();
                // A missing DeltaTime key defaults to 2.
                float deltaTime = jObject["DeltaTime"]?.ToObject<float>() ?? 2;
                netCheckerFactory = new HttpClientCheckerFactory(urls, deltaTime);
            }
            else
            {
                netCheckerFactory = new HttpClientCheckerFactory(new List<string> {"www.baidu.com"}, 2);
            }

            NetMonitorSingleton.Instance.CreateChecker(netCheckerFactory);
        }

        private JObject GetJObject(string configPath)
        {
            JObject jObject = null;
            // An empty path skips loading and returns null, which selects the fallback factory.
            if (!string.IsNullOrEmpty(configPath))
            {
                using (WWW www = new WWW(configPath))
                {
                    // Spins until the request finishes, so the load blocks the calling thread.
                    while (!www.isDone)
                    {
                    }
                    if (string.IsNullOrEmpty(www.error))
                    {
                        try
                        {
                            jObject = JObject.Parse(www.text);
                        }
                        catch (Exception e)
                        {
                            // After a parse failure jObject stays null, so Initialize uses the
                            // fallback factory.
                            LogHelper.Log(string.Format("{0} load config error: {1}", GetType(), e));
                        }

                    }
                    else
                    {
                        LogHelper.Log(string.Format("{0} load config error: {1}", GetType(), www.error));
                    }
                }
            }
            return jObject;
        }

    }


}
