/*
 * Checks that a saved page is rebuilt by its keyed factory and lists its resources. A sound is
 * saved to the cache, and a page with one action using that sound and one action without a sound
 * is serialized. The PPTPage factory then builds the page under a parent object, and the resource
 * element lists its ids. DependencyInjection is built over the plugin's assembly first, so that
 * both keyed services resolve.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autofac;
using CalsaVoCommon;
using GarreLor;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.PPTPage;
using PriviZo.PPTPagePlugin;
using Tests.Resources;
using UnityEngine;
using Xunit;

namespace Tests.PPTPagePlugin
{
    public class PageFactoryTests : IClassFixture<ResFactoryFixture>
    {
        private readonly ResFactoryFixture resources;

        public PageFactoryTests(ResFactoryFixture resources)
        {
            this.resources = resources;
        }

        [Fact]
        public void SavedPageIsRebuiltWithItsSoundsFoundInTheCacheAndListsItsResources()
        {
            // An action's own sound, kept in the resource cache under its id.
            string sound = Path.Combine(resources.Platform.Folder, "applause.wav");
            // A few bytes are enough, since the test only needs the file cached under an id.
            File.WriteAllText(sound, "RIFF");
            Dictionary<string, string> saved = null;
            ResFactory.Instance.SaveLocalResourceToCache(sound, (files, error) => saved = files, null);
            ResourceServerFixture.RunFramesUntil(() => saved != null);
            string soundId = Assert.Single(saved).Key;
            var page = new PageData { PageID = "p1", panoramaKey = "panorama-1", imageScenePath = "scene-1" };
            // A Custom sound type with the cached id; the second action has no sound and ends up
            // with an empty soundPath.
            page.ActionDatas.Add(new ActionData { itemId = "i1", actionTemplateId = "FlyIn", soundType = ActionSoundType.Custom, soundId = soundId });
            page.ActionDatas.Add(new ActionData { itemId = "i1", actionTemplateId = "FadeIn" });
            string json = DataConvertUtility.ConvertInstanceToJsonString(page);
            DependencyInjection.Build(new[] { typeof(PageFactory).Assembly });
            var file = new GameObject("FileRoot");
            BaseInstance made = null;

            // No frames run here, so the assertions rely on Create calling back before it returns.
            DependencyInjection.Container.ResolveKeyed<IElementFactory>("PPTPage").Create(json, file, instance => made = instance);
            List<string> resourceIds = DependencyInjection.Container.ResolveKeyed<IResourceElement>("PPTPage").GetElementRes(page);

            PageInstance built = Assert.IsType<PageInstance>(made);
            Assert.Equal("Page" + "p1", built.Root.name);
            Assert.Same(file.transform, built.Root.transform.parent);
            Assert.Equal(saved[soundId], built.Actions[0].soundPath);
            Assert.Equal(string.Empty, built.Actions[1].soundPath);
            // Ids come in order: panorama, scene, then each action's sound; the action without a
            // sound adds nothing.
            Assert.Equal(new List<string> { "panorama-1", "scene-1", soundId }, resourceIds);
            // A plain BaseData is not a page, so GetElementRes refuses it with ArgumentException.
            Assert.Throws<ArgumentException>(() => DependencyInjection.Container.ResolveKeyed<IResourceElement>("PPTPage").GetElementRes(new BaseData()));
        }
    }
}
