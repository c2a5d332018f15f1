/*
 * Builds photo walls from saved data and checks how they load and behave. Cache writes each
 * picture into the resource fixture's folder, saves it into the resource cache and returns the
 * id-to-path map. BuildWall initializes the image plug-in, rebuilds the container and creates the
 * wall through the "PhotoWallComp" factory. It then runs frames until the wall raises its finish
 * event. The first test compares the loaded cards with the cached pictures and the listed
 * resources; the second clicks the only card of a turn-page wall and waits for the animation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using _3DPPT_IMAGE;
using _3DPPT_IMAGE_PLUGIN;
using Autofac;
using CalsaVoCommon;
using GarreLor;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using Tests.Resources;
using UnityEngine;
using Xunit;

namespace Tests.ImagePlugin
{
    public class PhotoWallFactoryTests : IClassFixture<ResFactoryFixture>
    {
        // 3 x 2 and 1 x 1 PNG pictures.
        private const string Wide = "iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAYAAACddGYaAAAAEUlEQVR4nGP4z8DwH4YZkDkAm34L9XKwuTwAAAAASUVORK5CYII=";
        private const string Dot = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGNgYPj/HwADAgH/5ncLrgAAAABJRU5ErkJggg==";

        private readonly ResFactoryFixture resources;

        public PhotoWallFactoryTests(ResFactoryFixture resources)
        {
            this.resources = resources;
        }

        // The picture saved into the resource cache: its id and its cached path.
        private Dictionary<string, string> Cache(string name, string png)
        {
            string file = Path.Combine(resources.Platform.Folder, name);
            File.WriteAllBytes(file, Convert.FromBase64String(png));
            Dictionary<string, string> saved = null;
            // Saving completes over later frames through its callback, so frames run until the map
            // arrives.
            ResFactory.Instance.SaveLocalResourceToCache(file, (files, error) => saved = files, null);
            ResourceServerFixture.RunFramesUntil(() => saved != null);
            return saved;
        }

        // The wall its factory builds on the page, once the wall reports that it has finished loading.
        private static PhotoWallComp BuildWall(ItemDataPhotoWall data, GameObject page)
        {
            // The plug-in is initialized with the shipped ThirdPlugins folder on every build,
            // whatever folder an earlier test left set.
            Singleton<ImageCompInitialize>.Instance.Initialize(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/ImageComp/imageprefab.ab"), Path.Combine(Application.streamingAssetsPath, "ThirdPlugins"));
            DependencyInjection.Build(new[] { typeof(PhotoWallFactory).Assembly });
            PhotoWallComp wall = null;
            bool finished = false;
            // The factory hands back the wall through its callback before the handler below is
            // attached. The finish event must therefore come later, during the frames that follow.
            DependencyInjection.Container.ResolveKeyed<IElementFactory>("PhotoWallComp").Create(DataConvertUtility.ConvertInstanceToJsonString(data), page, made => wall = (PhotoWallComp)made);
            // Only the finish event of this wall counts, so e.PhotoWall is compared with it.
            wall.EventOnPhotoWallFinish += (sender, e) => finished = e.PhotoWall == wall;
            ResourceServerFixture.RunFramesUntil(() => finished);
            return wall;
        }

        [Fact]
        public void SavedWallLoadsItsCachedPicturesInOrderAndListsThemAsItsResources()
        {
            var ids = new List<string>();
            var paths = new List<string>();
            // Pictures are cached in a fixed order, wide before dot, so ids and paths line up with
            // the order of the wall's cards.
            foreach (var picture in new[] { Tuple.Create("wide.png", Wide), Tuple.Create("dot.png", Dot) })
            {
                foreach (var entry in Cache(picture.Item1, picture.Item2))
                {
                    ids.Add(entry.Key);
                    paths.Add(entry.Value);
                }
            }
            // ImgPathList holds a stale path. The assertion below shows it replaced by the cached
            // paths of ResFiles, one per id.
            var data = new ItemDataPhotoWall { ResFiles = ids, ImgPathList = new List<string> { "C:/gone/a.png" }, ShowType = PhotoWallShowType.PWAnimTurnpage };
            var page = new GameObject("Page");
            try
            {
                PhotoWallComp wall = BuildWall(data, page);

                Assert.Equal(paths, wall.itemDataPhotoWall.ImgPathList);
                Assert.Same(page.transform, wall.Root.transform.parent);
                Assert.Equal(2, wall.imageItemList.Count);
                // Card ids follow the order of ResFiles, starting at 0.
                Assert.Equal(new[] { 0, 1 }, new[] { wall.imageItemList[0].ItemID, wall.imageItemList[1].ItemID });
                Assert.Equal(paths, new List<string> { wall.imageItemList[0].ImagePath, wall.imageItemList[1].ImagePath });
                // Widths 3 and 1 tell the two pictures apart and show that each card got its own
                // picture.
                Assert.Equal(3, wall.imageItemList[0].ItemTex.width);
                Assert.Equal(1, wall.imageItemList[1].ItemTex.width);
                // Cards are parented under the wall's content transform, not directly under Root.
                Assert.Same(wall.trsContent, wall.imageItemList[0].transform.parent);
                // The saved show type selects the wall's animation style object.
                Assert.IsAssignableFrom<PhotoWallAnimStyle.PWAnimTurnpage>(wall.currentPWAnimStyle);
                // The wall lists the cache ids as its resources, not the paths.
                Assert.Equal(ids, DependencyInjection.Container.ResolveKeyed<IResourceElement>("PhotoWallComp").GetElementRes(wall.Data));
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(page);
            }
        }

        [Fact]
        public void TurnpageWallOfOnePictureShowsItAndKeepsItShownWhenClicked()
        {
            // The single cache id of the one picture becomes the wall's only resource.
            var data = new ItemDataPhotoWall { ResFiles = new List<string>(Cache("one.png", Wide).Keys), ShowType = PhotoWallShowType.PWAnimTurnpage };
            var page = new GameObject("Page");
            try
            {
                PhotoWallComp wall = BuildWall(data, page);
                var card = Assert.Single(wall.imageItemList);
                // The lone card is fully opaque once the wall has finished loading.
                Assert.Equal(1f, card.itemImg.color.a);

                // Card 0 is clicked through the wall's handler, as a pointer click on it would do.
                wall.ItemOnPointerClick(0);
                // Frames run for 1.5 seconds of real time, so any turn-page animation the click
                // starts can run to its end.
                float end = Time.realtimeSinceStartup + 1.5f;
                ResourceServerFixture.RunFramesUntil(() => Time.realtimeSinceStartup > end);
                // A zero top-left corner offset means the card still lies flat and is not left
                // turned away.
                Assert.Equal(Vector3.zero, card.itemImg.cornerOffsetTL);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(page);
            }
        }
    }
}
