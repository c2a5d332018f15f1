/*
 * Reads a weather list from a JSON config in the streaming assets folder, turns each entry into a
 * WeatherModel held by the WeatherManager singleton, and lets the WeatherPlugin module look
 * entries up by name and type and pass them to WeatherFactory. Initialize must run before
 * LoadWeather, because FindWeather only searches the list that WeatherManager.Load fills. Offline
 * entries get a fresh GUID as their resource ID and a local JSON path built from their type and
 * name, while online entries keep the ResID from the config.
 */
using UnityEngine;
using Tomato.Modularity;
using System;
using System.IO;
using System.Collections.Generic;
using GarreLor;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Text;
using AMapSDK;
namespace WeatherPlugin
{
    /// <summary>
    /// Holder for one config entry; LocalPath is not read from JSON and is set only by
    /// WeatherManager.Load for offline entries.
    /// </summary>
    public class WeatherData
    {
        public string Name;
        public string Type;
        public string ResID;
        public bool IsOnline;
        public string LocalPath;

        /// <summary>
        /// Copies only keys that are present, so a missing key leaves its field at the default
        /// (null string, false); the online flag uses the lowercase key isOnline.
        /// </summary>
        public void Parse(JObject jObj)
        {
            JToken tempToken = null;
            if (jObj.TryGetValue("Name", out tempToken))
            {
                Name = tempToken.ToString();
            }
            if (jObj.TryGetValue("ResID", out tempToken))
            {
                ResID = tempToken.ToString();
            }
            if (jObj.TryGetValue("Type", out tempToken))
            {
                Type = tempToken.ToString();
            }
            if (jObj.TryGetValue("isOnline", out tempToken))
            {
                // bool.Parse accepts true or false in any case, matching how a JSON boolean
                // prints; other text throws FormatException and aborts the whole config load.
                IsOnline = bool.Parse(tempToken.ToString());
            }
        }
    }
    public class WeatherManager
    {
        static WeatherManager _instance;    // Return WeatherManager Instance
        public string ConfigPath;   // weather Config path 
        public string ConfigName;   // weather Config json name 

        /// <summary>
        /// Created on first access and shared, so the list filled in Initialize is the one
        /// FindWeather later searches.
        /// </summary>
        public static WeatherManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new WeatherManager();
                return _instance;
            }
        }
        public List<WeatherModel> WeatherSet = new List<WeatherModel>();

        /// <summary>
        /// Returns without changing WeatherSet when the file is missing or its text is empty;
        /// malformed JSON throws from JObject.Parse instead.
        /// </summary>
        public void Load()
        {
            ConfigPath = Application.streamingAssetsPath + "/Config";
            ConfigName = "PPTWeatherConfig.json";

            // With the values above this resolves to the streaming assets path followed by
            // Config/PPTWeatherConfig.json.
            string config = Path.Combine(ConfigPath, ConfigName);
            if (!File.Exists(config))
            {
                return;
            }
            byte[] data = File.ReadAllBytes(config);
            if (data == null)
            {
                return;
            }
            string txtFileContent = Encoding.UTF8.GetString(data);
            if (!string.IsNullOrEmpty(txtFileContent))
            {
                JObject jsonObj = JObject.Parse(txtFileContent);
                if (jsonObj != null)
                {
                    JToken mScenesToken = null;
                    if (jsonObj.TryGetValue("Weathers", out mScenesToken))
                    {
                        // Weathers must hold an array, and each element is converted to a JObject,
                        // so a non-object element throws.
                        JArray mScenesArr = JArray.Parse(mScenesToken.ToString());
                        if (mScenesArr != null)
                        {
                            for (int i = 0; i < mScenesArr.Count; ++i)
                            {
                                var temp = new WeatherModel(mScenesArr[i].ToObject<JObject>());
                                if (!temp.WeatherData.IsOnline)
                                {
                                    string tempPath = Path.Combine(ConfigPath, "Weathers/" + temp.WeatherData.Type + "/" + temp.WeatherData.Name + ".json");
                                    // Any ResID from the config is overwritten, so offline entries
                                    // get a different ID on every load.
                                    temp.WeatherData.ResID = Guid.NewGuid().ToString();
                                    temp.WeatherData.LocalPath = tempPath;

                                    UnityEngine.Debug.Log("## Uni Output ## cls:WeatherManager func:Load info: res ID " + temp.WeatherData.ResID);
                                    UnityEngine.Debug.Log("## Uni Output ## cls:WeatherManager func:Load info: local Path " + tempPath);
                                }

                                if (WeatherSet != null && !WeatherSet.Contains(temp))
                                {
                                    WeatherSet.Add(temp);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first entry whose name and type both match exactly and case-sensitively, or
        /// null if none does.
        /// </summary>
        public WeatherModel FindWeather(string name, string Type)
        {
            WeatherModel weatherModel = null;

            if(WeatherSet != null)
            {
                weatherModel = WeatherSet.Find(w => { return w.WeatherData.Name == name && w.WeatherData.Type == Type; });

                if (weatherModel != null)
                {
                    UnityEngine.Debug.Log("## Uni Output ## cls:WeatherManager func:Load info: weather Name " + weatherModel.WeatherData.Name);
                    UnityEngine.Debug.Log("## Uni Output ## cls:WeatherManager func:Load info: weather Type " + weatherModel.WeatherData.Type);
                }
            }

            return weatherModel;
        }

    }

    public class WeatherModel
    {
        private WeatherData _weatherData;

        public WeatherData WeatherData
        {
            get { return _weatherData; }
        }

        public WeatherModel(JObject data)
        {
            _weatherData = new WeatherData();
            _weatherData.Parse(data);
        }
    }

    /// <summary>
    /// The host calls Initialize on this module, which builds the weather list before LoadWeather
    /// can find anything.
    /// </summary>
    [Module(ModuleName = "WeatherPlugin", OnDemand = true)]
    [Autofac.Register(Singleton = true)]
    public class WeatherPlugin : IModule
    {
        public void Initialize(object parameter)
        {
            WeatherManager.Instance.Load();
        }

        /// <summary>
        /// With isLocal true the entry's LocalPath is used, which is null for entries marked
        /// online; an unknown name and type pair is only logged.
        /// </summary>
        public void LoadWeather(string weatherName, string weatherType, bool isLocal)
        {
            var model = WeatherManager.Instance.FindWeather(weatherName, weatherType);
            if (model != null)
            {
                string id = model.WeatherData.ResID;
                LoginLoad(id, model.WeatherData.LocalPath, isLocal);
            }
            else
            {
                UnityEngine.Debug.Log("## Uni Output ## cls:WeatherPlugin func:LoadWeather info: weather is not exist !! ");
            }
        }

        /// <summary>
        /// Logs whether ResTransfer reports a login, then loads the same way in both cases.
        /// </summary>
        void LoginLoad(string guid, string locaPath, bool isLocal)
        {
            if (ResTransfer.ResTransferCompontent.Instance.IsLogin())          //已经登陆
            {
                UnityEngine.Debug.Log("## Uni Output ## cls:WeatherPlugin func:LoginLoad info: ResTransferCompl Login ! ");
                Load(guid, locaPath, isLocal);
            }
            else
            {
                UnityEngine.Debug.Log("## Uni Output ## cls:WeatherPlugin func:LoginLoad info: ResTransferCompl Not Login ! ");
                Load(guid, locaPath, isLocal);
            }
        }
        #region Load From Remote and Local
        /// <summary>
        /// The remote branch passes only the resource ID with callbacks that log the result or
        /// failure value; the local branch passes the ID with the path.
        /// </summary>
        void Load(string guid, string localPath, bool isLocal)
        {
            if (!isLocal)
            {
                WeatherFactory.Instance.Load(guid, (succ, go) =>
                {
                Debug.Log(go);
                }, (f) =>
                {
                Debug.Log(f);
                }, null);
            }
            else
            {
                WeatherFactory.Instance.LoadFromLocal(guid, localPath);
            }
        }
        #endregion

        public void RefreshWeathByTime(int hour, int minute)
        {
            WeatherFactory.Instance.RefreshWeatherByTime(hour, minute);
        }
    }
}
