/*
 * Runs a scene-level weather service. Initialize loads optional overrides from a JSON file under
 * StreamingAssets, builds the request URL and fetches the weather once. It then starts a
 * background thread that fetches again on each schedule tick from SystemDataHelper. Responses are
 * stored in AMapWeatherManager, and each stored polling response raises OnLiveWeatherEvent with
 * the first live entry's weather and report time. OnDestroy sets the stop flag that the thread
 * checks.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using AMapSDK;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace AMapSDK
{
public class WeatherModule : MonoSingletonBase<WeatherModule>
{
    //参考：http://www.amap.com/lbs/static/upload/file/tianqi_start_guide.pdf
    public string AMapApiHost = "https://restapi.amap.com";
    public string AMapVersion = "/v3/";
    public string AMapWeatherApi = "weather/weatherInfo?";
    public string AMapCityCode = "350100";
    public string AMapExtCode = "base";
    //获取API Key：http://lbs.amap.com/api/webservice/guide/create-project/get-key/
    public string AMapAppKey = "YOUR_AMAP_APP_KEY";

    public AMapData AMapData;
    // Json文件路径
    public string ConfigPath;
    public string ConfigFileName = "AMapConfig.json";

    /// <summary>
    /// 天气API模板
    /// </summary>
    public string AMapWeatherApiTemplate
    {
        get
        {
            // The six parts are joined with no separators, so the version part must start and end
            // with "/" and the function part must end with "?" for the query to follow.
            return "{0}{1}{2}city={3}&extensions={4}&key={5}";
        }
    }

    private Thread _weatherThread;

    /// <summary>
    /// Set only by OnDestroy; once it is true, the polling loop returns and StartWeatherThread
    /// starts nothing.
    /// </summary>
    private bool _isTheadDone = false;

    private string _fullWeatherUrl;

    public delegate void OnLiveWeatherDelegate(string w, DateTime time);
    
    // Event
    public WeatherModule.OnLiveWeatherDelegate OnLiveWeatherEvent;
    
    
    private void OnDestroy()
    {
        _isTheadDone = true;
        if (null != _weatherThread)
        {
            _weatherThread.Abort();
        }
    }

    public void Initialize()
    {
        this.AMapData = new AMapData();
        // Json文件路径
        this.ConfigPath = Application.streamingAssetsPath + "/Config/";
        SystemDataHelper.Init();         
        this.LoadConfig();

        // AMapData is never null here, so config values replace the defaults. A missing
        // file or key keeps the default for that field.
        if (null != this.AMapData)
        {
            this.AMapApiHost = this.AMapData.AMapHost ?? this.AMapApiHost;
            this.AMapVersion = this.AMapData.AMapVersion ?? this.AMapVersion;
            this.AMapWeatherApi = this.AMapData.AMapFunc ?? this.AMapWeatherApi;
            this.AMapCityCode = this.AMapData.CityCode ?? this.AMapCityCode;
            this.AMapExtCode = this.AMapData.ExtCode ?? this.AMapExtCode;
            this.AMapAppKey = this.AMapData.AppKey ?? this.AMapAppKey;
        }


        _fullWeatherUrl = string.Format(AMapWeatherApiTemplate, AMapApiHost, AMapVersion, AMapWeatherApi,
            AMapCityCode
            , AMapExtCode
            , AMapAppKey);

        // The first response is stored without raising OnLiveWeatherEvent, and the polling thread
        // starts from this callback whether or not any text arrived.
        WeatherApi.CGetRealtimeWeather(_fullWeatherUrl, (i,info) =>
        {
            if (!string.IsNullOrEmpty(info))
            {
                AMapWeatherManager.Instance.CreateAMapWeather(info);
            
            }
            StartWeatherThread();
        });
    }

    void LoadConfig()
    {
        // A missing file leaves AMapData as created in Initialize; JObject.Parse throws on text
        // that is not a JSON object, which stops Initialize before any request is sent.
        var bakup = this.ConfigPath + this.ConfigFileName;
        if (!File.Exists(bakup))
        {
            return;
        }

        // 读取json文件
        byte[] buffer = File.ReadAllBytes(bakup);
        if (null != buffer)
        {
            string jsonText = Encoding.UTF8.GetString(buffer);
            if(!string.IsNullOrEmpty(jsonText))
            {
                this.AMapData = new AMapData();
                JObject jObj = JObject.Parse(jsonText);
                this.AMapData.Parse(jObj);
            }
            
        }
    }


    /// <summary>
    /// 设置天气线程
    /// </summary>
    public void StartWeatherThread()
    {
        if (_isTheadDone)
        {
            return;
        }

        _weatherThread = new Thread(() =>
        {
            // The loop checks the stop flag and then the schedule on every pass. IsTimeReady
            // returns true once per tick, so one request is sent per tick, and the log line shows
            // the weather stored before that request.
            while (true)
            {
                if (_isTheadDone)
                {
                    return;
                }

                if (SystemDataHelper.IsTimeReady(DateTime.Now))
                {
                    Debug.Log("## Uni Output ## cls:WeatherModule func:StartWeatherThread info: " + GetLiveWeather());
                    WeatherApi.CGetRealtimeWeather(_fullWeatherUrl, (int i, string info) =>
                    {
                        if (!string.IsNullOrEmpty(info))
                        {
                            AMapWeatherManager.Instance.CreateAMapWeather(info);
                            if (null != OnLiveWeatherEvent)
                            {
                                // The event is raised only for non-empty replies and only after
                                // the new response is stored, so GetLiveWeather and GetDate read
                                // the values just parsed.
                                OnLiveWeatherEvent.Invoke(GetLiveWeather(), GetDate());
                            }
                        }
                    });
                }
            }
        });
        _weatherThread.Start();
    }

    public string GetLiveWeather()
    {
        string weather = string.Empty;
        return AMapWeatherManager.Instance.GetLiveWeather();
    }
    
    public DateTime GetDate()
    {
        return AMapWeatherManager.Instance.GetDateTime();
    }
}
}
