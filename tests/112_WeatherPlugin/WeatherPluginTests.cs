/*
 * Loads the weather module the way the program does, resolves the plugin from the container and
 * checks the Weather object and RenderSettings each preset produces. One test instead fetches a
 * preset from the resource server fixture. The fields copy RenderSettings when xUnit builds the
 * class, which it does for every test. Dispose destroys the Weather object, clears the manager's
 * set and writes those values back, so one test's fog or lighting never reaches the next.
 */
using System;
using System.Text;
using Autofac;
using RenleNix.TomatoModule;
using Tests.Resources;
using UnityEngine;
using WeatherPlugin;
using Xunit;

namespace Tests.WeatherPlugin
{
    public class WeatherPluginTests : IClassFixture<ResFactoryFixture>, IDisposable
    {
        private readonly ResFactoryFixture resources;
        private readonly bool fog = RenderSettings.fog;
        private readonly float fogDensity = RenderSettings.fogDensity;
        private readonly Color fogColor = RenderSettings.fogColor;
        private readonly Color sky = RenderSettings.ambientSkyColor;
        private readonly float intensity = RenderSettings.ambientIntensity;

        public WeatherPluginTests(ResFactoryFixture resources)
        {
            this.resources = resources;
        }

        // The module as the start loads it (Launcher.config names it; it reads StreamingAssets/Config/PPTWeatherConfig.json),
        // then found in the program's container as the editor's weather controller finds it.
        private static global::WeatherPlugin.WeatherPlugin StartModule()
        {
            StaticModuleCatalog catalog = new StaticModuleCatalog(new[] { typeof(WeatherManager).Assembly });
            // Each call gives the initializer a new, empty Autofac container, so the module is
            // loaded afresh for every test before DependencyInjection.Init runs and the plugin is
            // resolved.
            new StaticLoadModuleManager(new StaticLoadModuleInitializer(new ContainerBuilder().Build()), catalog).LoadModule("WeatherPlugin", null);
            DependencyInjection.Init();
            return DependencyInjection.Container.Resolve<global::WeatherPlugin.WeatherPlugin>();
        }

        [Fact]
        public void ALocalPresetBuildsItsWeatherAndReplacesTheLastOne()
        {
            global::WeatherPlugin.WeatherPlugin plugin = StartModule();

            plugin.LoadWeather("雨雪3", "唐帐", true);
            GameObject rain = GameObject.Find("Weather");
            Assert.NotNull(rain.transform.Find("Snow").GetComponent<ParticleSystem>());
            Assert.True(RenderSettings.fog);
            plugin.LoadWeather("清晨3", "唐帐", true);
            // Unity's Destroy takes effect only at the end of a frame, so the old weather object
            // lives until this frame runs. After it, Unity's overloaded == reports the destroyed
            // rain object as null.
            PlayerLoopHost.RunFrame();

            Assert.True(rain == null);
            GameObject dawn = GameObject.Find("Weather");
            Assert.NotNull(dawn.transform.Find("Sun"));
            // Sun being the only child shows that nothing from the rain preset, such as its Snow
            // effect, was carried over.
            Assert.Equal(1, dawn.transform.childCount);
            Assert.False(RenderSettings.fog);
            Assert.Equal((Color)new Color32(0xF2, 0xC9, 0xA0, 0xFF), RenderSettings.ambientSkyColor);
        }

        [Fact]
        public void TheTimeOfDayTurnsTheSunAndDimsTheDaylight()
        {
            global::WeatherPlugin.WeatherPlugin plugin = StartModule();
            plugin.LoadWeather("乌云3", "唐帐", true);
            Transform sun = GameObject.Find("Weather").transform.Find("Sun");

            // At noon the ambient intensity is the full 0.6 and the sun points straight down, 0°
            // from Vector3.down to one decimal.
            plugin.RefreshWeathByTime(12, 0);
            Assert.Equal(0.6f, RenderSettings.ambientIntensity, 3);
            Assert.Equal(0f, Vector3.Angle(sun.forward, Vector3.down), 1);
            plugin.RefreshWeathByTime(9, 0);
            // At 9:00 the expected intensity is 0.6 × sin 45° ≈ 0.424, checked to three decimals.
            // At 22:30 it is exactly zero.
            Assert.Equal(0.6f * Mathf.Sin(45f * Mathf.Deg2Rad), RenderSettings.ambientIntensity, 3);
            plugin.RefreshWeathByTime(22, 30);
            Assert.Equal(0f, RenderSettings.ambientIntensity);
        }

        [Fact]
        public void AnOnlinePresetIsDownloadedByItsResourceId()
        {
            string id = resources.Platform.Publish("storm", "storm.json", Encoding.UTF8.GetBytes("{\"Sky\":\"#202830\",\"Effects\":[\"Rain\"]}"));
            bool? loaded = null, unknown = null;
            GameObject weather = null;

            // Load answers through its callback with a success flag and the built object, so
            // frames are pumped until the callback has run.
            WeatherFactory.Instance.Load(id, (ok, go) => { loaded = ok; weather = go; }, null, null);
            ResourceServerFixture.RunFramesUntil(() => loaded != null);
            // A random GUID names no published resource. The callback must still arrive, carrying
            // false.
            WeatherFactory.Instance.Load(Guid.NewGuid().ToString(), (ok, go) => unknown = ok, null, null);
            ResourceServerFixture.RunFramesUntil(() => unknown != null);

            Assert.True(loaded);
            Assert.NotNull(weather.transform.Find("Rain"));
            Assert.False(unknown);
        }

        public void Dispose()
        {
            GameObject weather = GameObject.Find("Weather");
            // Destroy is deferred, so a frame runs here to finish it before the next test looks
            // for a Weather object.
            if (weather != null)
            {
                UnityEngine.Object.Destroy(weather);
                PlayerLoopHost.RunFrame();
            }
            WeatherManager.Instance.WeatherSet.Clear();
            RenderSettings.fog = fog;
            RenderSettings.fogDensity = fogDensity;
            RenderSettings.fogColor = fogColor;
            RenderSettings.ambientSkyColor = sky;
            RenderSettings.ambientIntensity = intensity;
        }
    }
}
