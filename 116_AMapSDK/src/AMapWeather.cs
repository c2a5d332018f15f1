/*
 * Wraps one parsed weather response: the constructor builds an AMapWeatherData from the JSON
 * object and exposes it read-only. On a null object no data is built and AMapWeatherData stays
 * null, which AMapWeatherManager checks for.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = System.Object;

namespace AMapSDK
{
    public class AMapWeather
    {
        public AMapWeatherData AMapWeatherData
        {
            get { return this._aMapWeatherData; }            
        }        
        
        private AMapWeatherData _aMapWeatherData;
        public AMapWeather(JObject jObj)
        {
            if (null == jObj)
            {
                return;                
            }                        
            
            this._aMapWeatherData = new AMapWeatherData();                        
            this._aMapWeatherData.Parse(jObj);
        }          
    }
}
