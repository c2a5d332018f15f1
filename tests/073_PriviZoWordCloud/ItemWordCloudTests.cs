/*
 * Builds an ItemWordCloud from sphere data with one word, under a scene that has a main camera.
 * Playing turns the child named Rotate each frame; stopping holds it, and the static
 * onPlayStateChange event reports Play then Stop. Adding a word and calling UpdateWordCloud lays
 * out Rotate's children again, one per word, and resets the turn.
 */
using System;
using System.Collections.Generic;
using PriviZo.WordCloud;
using Tests.FlyingText3DPlugin;
using UnityEngine;
using Xunit;

namespace Tests.WordCloud
{
    public class ItemWordCloudTests : IClassFixture<TextEngineFixture>
    {
        [Fact]
        public void PlayedCloudTurnsUntilStoppedAndIsBuiltAnewWithItsNewWords()
        {
            var data = new ItemDataWordCloud { Id = "w2", Type = WordCloudType.Sphere, Radius = 2, FontName = "DejaVu Sans", LoopTime = 4 };
            data.Texts.Add(new WordCloudText { text = "alpha", size = 1 });
            var scene = new GameObject("Scene");
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.transform.SetParent(scene.transform);
            var told = new List<PlayEventType>();
            Action<ItemWordCloud, PlayEventType> listener = (cloud, state) => told.Add(state);
            // The event is static, so the listener is removed in finally to keep it away from
            // other tests.
            ItemWordCloud.onPlayStateChange += listener;
            try
            {
                // As the editor inserts one and its play control plays it.
                var item = new ItemWordCloud(data);
                item.Create(scene, null);
                Transform rotate = item.Root.transform.Find("Rotate");
                item.Play();
                PlayerLoopHost.RunFrame();
                // Two frames so that at least one update runs after Play.
                PlayerLoopHost.RunFrame();
                Assert.NotEqual(Quaternion.identity, rotate.localRotation);
                item.Stop();
                // The rotation is read right after Stop; one more frame must leave it the same.
                Quaternion stopped = rotate.localRotation;
                PlayerLoopHost.RunFrame();
                Assert.Equal(stopped, rotate.localRotation);
                Assert.True(item.IsStop());
                Assert.Equal(new List<PlayEventType> { PlayEventType.Play, PlayEventType.Stop }, told);

                // The text dialog's applied words: laid out anew, turned back to the start.
                data.Texts.Add(new WordCloudText { text = "beta", size = 2 });
                item.UpdateWordCloud();
                PlayerLoopHost.RunFrame();
                Assert.Equal(Quaternion.identity, rotate.localRotation);
                var words = new List<string>();
                foreach (Transform word in rotate)
                {
                    words.Add(word.GetComponentInChildren<PriviZo.FlyingText3D.TextObjectInfo>().text);
                }
                // Sorted because the order of the words under Rotate is not checked.
                words.Sort();
                Assert.Equal(new[] { "alpha", "beta" }, words);
            }
            finally
            {
                ItemWordCloud.onPlayStateChange -= listener;
                // DestroyImmediate removes the scene and everything under it at once rather than
                // at the end of the frame.
                UnityEngine.Object.DestroyImmediate(scene);
            }
        }
    }
}
