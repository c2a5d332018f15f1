/*
 * Holds one element of the response's "lives" array, the current conditions for one area, which
 * Parse fills from its JSON object. Text fields are copied as they come, while wind power,
 * humidity and report time are converted to int and DateTime. A missing key keeps the field's
 * current value, so on a new instance strings stay null and numbers stay 0.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace AMapSDK
{
    public class WeatherLiveData
    {
        public string Province;
        public string City;
        public string ADCode;
        public string Weather;
        public string Temperature;
        public string WindDirection;
        public int WindPower;
        public int Humidity;
        public DateTime ReportTime;

        /// <summary>
        /// Returns at once on null. Keys are read in order, so a conversion that throws stops Parse
        /// and leaves all later fields unset.
        /// </summary>
        public void Parse(JObject jObj)
        {
            if (null == jObj)
            {
                return;
            }
            
                JToken jToken = null; //临时载入                   

                if (jObj.TryGetValue("province", out jToken))
                {
                    Province = jToken.ToString();
                    Debug.Log("## Uni Output ## cls:WeatherLiveData func:Parse info: Province " + Province);
                }   
                    

                if (jObj.TryGetValue("city", out jToken))
                {
                    City = jToken.ToString();
                    Debug.Log("## Uni Output ## cls:WeatherLiveData func:Parse info: City " + City);
                }
                    

                if (jObj.TryGetValue("adcode", out jToken))
                {
                    ADCode = jToken.ToString();
                    Debug.Log("## Uni Output ## cls:WeatherLiveData func:Parse info: ADCode " + ADCode);
                }
                    

                if (jObj.TryGetValue("weather", out jToken))
                {
                    // AMapWeatherManager.GetLiveWeather returns this field of the first entry.
                    Weather = jToken.ToString();
                    Debug.Log("## Uni Output ## cls:WeatherLiveData func:Parse info: Weather " + Weather);
                }
                    

                if (jObj.TryGetValue("temperature", out jToken))
                {
                    Temperature = jToken.ToString();
                    Debug.Log("## Uni Output ## cls:WeatherLiveData func:Parse info: Temperature " + Temperature);
                }
                    

                if (jObj.TryGetValue("winddirection", out jToken))
                {
                    WindDirection = jToken.ToString();
                    Debug.Log("## Uni Output ## cls:WeatherLiveData func:Parse info: WindDirection " + WindDirection);
                }
                    

                if (jObj.TryGetValue("windpower", out jToken))
                {
                    // windpower is read only when it is plain integer text; anything else,
                    // such as a range or bound, leaves WindPower at 0.
                    int.TryParse(jToken.ToString(), out WindPower);
                    Debug.Log("## Uni Output ## cls:WeatherLiveData func:Parse info: WindPower " + WindPower);
                }
                    

                if (jObj.TryGetValue("humidity", out jToken))
                {
                    // Unlike windpower, humidity uses int.Parse: "65" gives 65, while non-integer
                    // text throws FormatException.
                    Humidity = int.Parse(jToken.ToString());
                    Debug.Log("## Uni Output ## cls:WeatherLiveData func:Parse info: Humidity " + Humidity);
                }
                    

                if (jObj.TryGetValue("reporttime", out jToken))
                {
                    // DateTime.Parse reads the text with the current culture and throws
                    // FormatException on text it cannot read; AMapWeatherManager.GetDateTime
                    // passes the value on unchanged.
                    ReportTime = DateTime.Parse(jToken.ToString());
                    Debug.Log("## Uni Output ## cls:WeatherLiveData func:Parse info: ReportTime " + ReportTime);
                }
                    
        }
    }
}
