/*
 * Turns one AMap weather response object into typed fields: four header values read from the top
 * level, plus the "forecast" and "lives" arrays, whose elements are handed one by one to
 * WeatherForecastData.Parse and WeatherLiveData.Parse and collected in two lists. Each key is
 * optional, and an absent one leaves its field at its current value. AMapWeatherManager builds a
 * fresh instance per response, so the lists start empty each time.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace AMapSDK
{
    public class AMapWeatherData
    {
       
        
        public int Status;
        public int Count;
        public string Info;
        public string InfoCode;

        public List<WeatherLiveData> Lives = new List<WeatherLiveData>();

        public List<WeatherForecastData> Forecasts = new List<WeatherForecastData>();
        
        /// <summary>
        /// Returns at once on null. The two lists are only ever appended to, so parsing into the
        /// same instance twice would add the entries again.
        /// </summary>
        public void Parse(JObject jObj)
        {
            if (null == jObj)
            {
                return;
            }
            
                JToken jToken = null; //临时载入                   

                if (jObj.TryGetValue("status", out jToken))
                {
                    // int.Parse accepts only integer text such as "1" and throws FormatException
                    // otherwise, which stops Parse before the remaining keys are read.
                    Status = int.Parse(jToken.ToString());
                    Debug.Log("## Uni Output ## cls:AMapWeatherData func:Parse info: Status " + Status);
                }
                    

                if (jObj.TryGetValue("count", out jToken))
                {
                    Count = int.Parse(jToken.ToString());
                    Debug.Log("## Uni Output ## cls:AMapWeatherData func:Parse info: Count " + Count);
                }
                    

                if (jObj.TryGetValue("info", out jToken))
                {
                    Info = jToken.ToString();
                    Debug.Log("## Uni Output ## cls:AMapWeatherData func:Parse info: Info " + Info);
                }
                    

                if (jObj.TryGetValue("infocode", out jToken))
                {
                    InfoCode = jToken.ToString();
                    Debug.Log("## Uni Output ## cls:AMapWeatherData func:Parse info: InfoCode " + InfoCode);
                }
                    
                
                if (jObj.TryGetValue("forecast", out jToken))
                {
                    // The token is written back to JSON text and parsed again as an array;
                    // JArray.Parse throws if the value is not an array, and ToObject<JObject>
                    // throws for an element that is not an object.
                    string temp = jToken.ToString();
                    if (!string.IsNullOrEmpty(temp))
                    {
                        JArray jArray = JArray.Parse(temp);
                        if (null != jArray)
                        {
                            for (int i = 0; i < jArray.Count; i++)
                            {
                                JObject newObj = jArray[i].ToObject<JObject>();
                                WeatherForecastData newData = new WeatherForecastData();
                                newData.Parse(newObj);
                                
                                // WeatherForecastData does not override Equals, so Contains
                                // compares references and each newly built entry is added; an
                                // array of three elements yields three entries in array order.
                                if (null != Forecasts && !Forecasts.Contains(newData))
                                {
                                    Forecasts.Add(newData);
                                }                                
                            }
                        }
                    }
                }
                
                

                if (jObj.TryGetValue("lives", out jToken))
                {
                    string jstr = jToken.ToString();
                    if(!string.IsNullOrEmpty(jstr))
                    {
                        JArray jArray = JArray.Parse(jstr);
                        if (null != jArray)
                        {
                            for (int i = 0; i < jArray.Count; i++)
                            {
                                JObject newObj = jArray[i].ToObject<JObject>();
                                WeatherLiveData newData = new WeatherLiveData();
                                newData.Parse(newObj);
                                if (null != Lives && !Lives.Contains(newData))
                                {
                                    Lives.Add(newData);
                                }                                
                            }
                        }
                    }
                }
        }
    }
}
