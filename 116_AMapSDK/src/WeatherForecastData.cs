/*
 * Data holders for forecast entries: WeatherForecastData carries a city, region code, province,
 * report time and a list of per-day WeatherCastData records, each holding day and night weather,
 * temperature, wind and power as text.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace AMapSDK
{

    public class WeatherForecastData
    {
        //城市名称
        //区域编码
        //省份名
        //预报发布时间
        //预报数据list结构，元素cast,如下：
        
        
        public string City;
        
        public string AdCode;

        public string Province;

        public string ReportTime;

        public List<WeatherCastData> WeatherCastDataSet = new List<WeatherCastData>();

        public void Parse(JObject jObj)
        {
        }
    }

    public class WeatherCastData
    {
        public DateTime Date;
        public string Week;
        public string DayWeather;
        public string NightWeather;
        public string DayTemp;
        public string NightTemp;
        public string DayWind;
        public string NightWind;
        public string DayPower;
        public string NightPower;
    }

}
