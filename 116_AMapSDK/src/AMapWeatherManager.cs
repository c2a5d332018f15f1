/*
 * Keeps the latest parsed weather response behind a lazily created shared instance and answers
 * queries from its first live entry. CreateAMapWeather replaces the stored response, and the two
 * getters read it, falling back to defaults when nothing is stored.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace AMapSDK
{
    public class AMapWeatherManager
    {
        private static AMapWeatherManager _instance;

        public static AMapWeatherManager Instance
        {
            get
            {
                if (null == _instance)
                {
                    _instance = new AMapWeatherManager();
                }
                
                return _instance;
            }            
        }
        
        private AMapWeather _aMapLiveWeather;

        /// <summary>
        /// Empty input keeps the previous response. JObject.Parse throws on text that is not a JSON
        /// object, which also leaves the previous response in place.
        /// </summary>
        public void CreateAMapWeather(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                JObject mJObject = JObject.Parse(data);
                AMapWeather mWeather = new AMapWeather(mJObject);
                _aMapLiveWeather = mWeather;
            }
        }

        /// <summary>
        /// Returns the Weather text of Lives[0], or an empty string when there is no response, no
        /// data or no live entry.
        /// </summary>
        public string GetLiveWeather()
        {
            string weather = string.Empty;
            if (null != _aMapLiveWeather 
                && null != _aMapLiveWeather.AMapWeatherData 
                && null != _aMapLiveWeather.AMapWeatherData.Lives
                && _aMapLiveWeather.AMapWeatherData.Lives.Count > 0)
            {
                weather = _aMapLiveWeather.AMapWeatherData.Lives[0].Weather;
            }

            return weather;
        }

        /// <summary>
        /// Returns ReportTime of Lives[0], or DateTime.MinValue (what new DateTime() gives) under
        /// the same conditions.
        /// </summary>
        public DateTime GetDateTime()
        {
            DateTime mDateTime = new DateTime();
            if (null != _aMapLiveWeather 
                && null != _aMapLiveWeather.AMapWeatherData 
                && null != _aMapLiveWeather.AMapWeatherData.Lives
                && _aMapLiveWeather.AMapWeatherData.Lives.Count > 0)
            {
                mDateTime = _aMapLiveWeather.AMapWeatherData.Lives[0].ReportTime;
            }
            
            return mDateTime;
        }
    }
}
