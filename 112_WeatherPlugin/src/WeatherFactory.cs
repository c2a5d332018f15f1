using System;
using System.IO;
using GarreLor;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace WeatherPlugin
{
    /// <summary>
    /// Builds the scene's weather from a weather preset, a JSON file local or a resource online:
    /// {"Sky": "#RRGGBB" (ambient sky colour), "Sun": {"Intensity": 1.0} (daylight at noon), "Fog": {"Color": "#RRGGBB",
    /// "Density": 0.01} (no fog when left out), "Effects": ["Clouds", "Rain"] (particle effects)}. One weather stands at a
    /// time, as the "Weather" object with its "Sun" and effect children; the time of day turns the sun and dims the
    /// daylight. (WeatherPlugin names it once as WeatherModule.WeatherFactory; a WeatherModule namespace would clash with
    /// 116's global WeatherModule class, so it stands beside its callers.)
    /// </summary>
    public class WeatherFactory
    {
        private static WeatherFactory _instance;

        private GameObject _weather;
        private float _sunIntensity = 1f;

        public static WeatherFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WeatherFactory();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The weather preset of a resource, downloaded through ResFactory; onLoaded(false, null) when it cannot be had.
        /// </summary>
        public void Load(string guid, Action<bool, GameObject> onLoaded, Action<float> onProgress, object data)
        {
            ResFactory.Instance.GetAssetFile(guid, result =>
            {
                GameObject weather = string.IsNullOrEmpty(result.Error) ? Build(guid, File.ReadAllText(result.LocalPath)) : null;
                if (onLoaded != null)
                {
                    onLoaded(weather != null, weather);
                }
            }, progress =>
            {
                if (onProgress != null)
                {
                    onProgress((float)progress());
                }
            });
        }

        /// <summary>
        /// The weather preset of a local file; null when the file is missing or no preset.
        /// </summary>
        public GameObject LoadFromLocal(string guid, string localPath)
        {
            if (string.IsNullOrEmpty(localPath) || !File.Exists(localPath))
            {
                Debug.LogError("WeatherFactory: no weather file " + localPath);
                return null;
            }
            return Build(guid, File.ReadAllText(localPath));
        }

        /// <summary>
        /// Turns the sun to the time of day (rising in the east at 6:00, highest at 12:00, set at 18:00) and scales
        /// the daylight with its height; no daylight at night.
        /// </summary>
        public void RefreshWeatherByTime(int hour, int minute)
        {
            if (_weather == null)
            {
                return;
            }
            float elevation = ((hour * 60 + minute) - 360) / 720f * 180f;
            _weather.transform.Find("Sun").localRotation = Quaternion.Euler(elevation, -90f, 0f);
            RenderSettings.ambientIntensity = _sunIntensity * Mathf.Clamp01(Mathf.Sin(elevation * Mathf.Deg2Rad));
        }

        private GameObject Build(string guid, string json)
        {
            JObject preset;
            try
            {
                preset = string.IsNullOrEmpty(json) ? null : JObject.Parse(json);
            }
            catch (Exception e)
            {
                Debug.LogError("WeatherFactory: weather " + guid + " is no preset: " + e.Message);
                preset = null;
            }
            if (preset == null)
            {
                return null;
            }
            if (_weather != null)
            {
                UnityEngine.Object.Destroy(_weather);
            }
            _weather = new GameObject("Weather");
            new GameObject("Sun").transform.SetParent(_weather.transform, false);
            Color color;
            if (ColorUtility.TryParseHtmlString((string)preset["Sky"], out color))
            {
                RenderSettings.ambientSkyColor = color;
            }
            _sunIntensity = preset["Sun"] != null && preset["Sun"]["Intensity"] != null ? (float)preset["Sun"]["Intensity"] : 1f;
            RenderSettings.ambientIntensity = _sunIntensity;
            JToken fog = preset["Fog"];
            RenderSettings.fog = fog != null;
            if (fog != null)
            {
                if (ColorUtility.TryParseHtmlString((string)fog["Color"], out color))
                {
                    RenderSettings.fogColor = color;
                }
                RenderSettings.fogDensity = fog["Density"] != null ? (float)fog["Density"] : RenderSettings.fogDensity;
            }
            foreach (JToken effect in (preset["Effects"] as JArray) ?? new JArray())
            {
                GameObject child = new GameObject((string)effect);
                child.transform.SetParent(_weather.transform, false);
                child.AddComponent<ParticleSystem>().Play();
            }
            return _weather;
        }
    }
}
