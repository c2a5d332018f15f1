/*
 * Sends one HTTP GET through BestHTTP and passes the reply text to the caller's callback. An empty
 * url sends nothing and never calls back; otherwise the callback gets 1 and the response body, or
 * null when no response object came back.
 */
using System;
using AMapSDK;
using BestHTTP;
using UnityEngine;

namespace AMapSDK
{
public class WeatherApi
{
    public static void CGetRealtimeWeather(string url, Action<int, string> callback)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get,
            (req, resp) =>
            {
                if (null != callback)
                {
                    callback(1, resp != null ? resp.DataAsText : null);
                }

                if (!string.IsNullOrEmpty(url))
                {
                    Debug.Log("## Uni Output ## cls:WeatherApi func:CGetRealtimeWeather info: response " + (resp != null ? resp.DataAsText : null));
                }
            });
        
        request.Send();

    }
    
}
}
