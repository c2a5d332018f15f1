/*
 * Drives the scene's weather display. It loads a default weather at startup and maps live weather
 * reports to weather presets on the main thread. It can also refresh the weather from the clock
 * every ten seconds through a repeating task. Initialize must run first, because it creates the
 * task that EnableRefreshWeather starts and stops.
 */
using System;
using System.Collections;
using AMapSDK;
using UnityEngine;
using WeatherPlugin;
using ND3DPPTCommon;
using Autofac;

namespace EltaTix
{
    public class WeatherController : MonoSingleton<WeatherController>
    {
        /// <summary>
        /// Seconds between clock refreshes, passed to WaitForSeconds.
        /// </summary>
        float _refreshInterval = 10f;
        Task _refreshWeatherTask = null;
        /// <summary>
        /// The refresh loop reads this on every pass, so clearing it ends the loop after its
        /// current wait.
        /// </summary>
        bool _brefreshWeather = false;
        public void Initialize(bool brefresh = false)
        {
            _brefreshWeather = brefresh;
            WeatherModule.Instance.Initialize();
            WeatherModule.Instance.OnLiveWeatherEvent = OnWeatherChange;
            //默认初始化为
            DependencyInjection.Container.Resolve<WeatherPlugin.WeatherPlugin>().LoadWeather("清晨3", "唐帐", true);

            // The task is always created but started only when brefresh is true.
            _refreshWeatherTask= Task.CreateTask(RefreshWeatherAction() , false);
            if (brefresh)
                _refreshWeatherTask.Start();
        }

        /// <summary>
        /// Queues the scene change onto the main thread through Loom. Keywords are checked in order
        /// and the first match wins. A report that matches none leaves the weather unchanged, and a
        /// null weather string throws inside the queued action.
        /// </summary>
        public void OnWeatherChange(string weather, DateTime time)
        {
            Loom.QueueOnMainThread(() =>
            {
                if (weather.Contains("晴"))
                {
                    DependencyInjection.Container.Resolve<WeatherPlugin.WeatherPlugin>().LoadWeather("清晨3", "唐帐", true);
                }
                else if (weather.Contains("云"))
                {
                    DependencyInjection.Container.Resolve<WeatherPlugin.WeatherPlugin>().LoadWeather("乌云3", "唐帐", true);
                }
                else if(weather.Contains("雨"))
                {
                    DependencyInjection.Container.Resolve<WeatherPlugin.WeatherPlugin>().LoadWeather("雨雪3", "唐帐", true);
                }
                else if (weather.Contains("阴"))
                {
                    DependencyInjection.Container.Resolve<WeatherPlugin.WeatherPlugin>().LoadWeather("乌云3", "唐帐", true);
                }
            });
        }

        IEnumerator RefreshWeatherAction()
        {
            // The hour and minute are read fresh on each pass; the loop exits once the flag is
            // false.
            while (_brefreshWeather)
            {
                int hour = DateTime.Now.Hour;
                int minute = DateTime.Now.Minute;
                DependencyInjection.Container.Resolve<WeatherPlugin.WeatherPlugin>().RefreshWeathByTime(hour, minute);
                yield return new WaitForSeconds(_refreshInterval);
            }
        }

        public void EnableRefreshWeather(bool benbale)
        {
            // Branches on the argument and keeps the loop flag in step with it.
            _brefreshWeather = benbale;
            if (benbale)
            {
                _refreshWeatherTask.Start();
            }
            else 
            {
                _refreshWeatherTask.Stop();
            }
        }

    }
}
