/*
 * Holds the AMap request settings read from a JSON config object. Parse copies each of six known
 * keys into its matching string field when the key is present and skips it otherwise. An absent
 * key leaves its field unchanged, which is null on a new instance, and WeatherModule relies on
 * that null to keep its own default for the field.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace AMapSDK
{
    public class AMapData
    {
        
            public string AppKey;
            public string AMapHost;
            public string AMapVersion;
            public string AMapFunc;
            public string CityCode;
            public string ExtCode;

            /// <summary>
            /// Returns at once on null. Each value goes through JToken.ToString, so a JSON string
            /// arrives as its bare text, while a number or nested object arrives as its JSON text;
            /// for example 350100 becomes "350100".
            /// </summary>
            public void Parse(JObject  jObj)
            {
                  if(null ==jObj)
                  {
                      return ;
                  }                    
                  
                  JToken jtoken = null; //临时载入                   

                  if(jObj.TryGetValue("Host", out jtoken))
                  {
                     this.AMapHost = jtoken.ToString();
                     Debug.Log("## Uni Output ## cls:AMapData func:Parse info: AMapHost "+ this.AMapHost);
                  }

                  if (jObj.TryGetValue("Version", out jtoken))
                  {
                      this.AMapVersion = jtoken.ToString();
                      Debug.Log("## Uni Output ## cls:AMapData func:Parse info: Version " + this.AMapVersion);
                  }
                      
                  if (jObj.TryGetValue("Function", out jtoken))
                  {
                      this.AMapFunc = jtoken.ToString();
                      Debug.Log("## Uni Output ## cls:AMapData func:Parse info: AMapFunc "+ this.AMapFunc);
                  }
                      
                  if (jObj.TryGetValue("CityCode", out jtoken))
                  {
                      this.CityCode = jtoken.ToString();
                      Debug.Log("## Uni Output ## cls:AMapData func:Parse info: CityCode " + this.CityCode);
                  }
                      
                  if (jObj.TryGetValue("ExtCode", out jtoken))
                  {
                      this.ExtCode = jtoken.ToString();
                      Debug.Log("## Uni Output ## cls:AMapData func:Parse info: ExtCode "+this.ExtCode);
                  }
                  
                  // Unlike the other keys, the value itself is not written to the log.
                  if (jObj.TryGetValue("AppKey", out jtoken))
                  {
                      this.AppKey = jtoken.ToString();
                      Debug.Log("## Uni Output ## cls:AMapData func:Parse info: AppKey loaded");
                  }
                      
                  
            }
            
        
    }
}
