/*
 * Covers the character module against the replacement resource server. A character bundle is
 * published and downloaded by id, and an id that was never published ends in the error callback.
 * An animation behaviour on a built character is also driven through its clip events. Every step
 * is asynchronous, so frames run until its result arrives. Animations must be registered with
 * AnimationManager, and the behaviour's list must be set, before any of them can play.
 */
using System.Collections.Generic;
using System.Text;
using CharacterComponent;
using ND3DPPTCommon;
using AnimationEndType = CharacterComponent.AnimationEndType;
using Tests.Resources;
using UnityEngine;
using Xunit;
using Character = CharacterComponent.Character;

namespace Tests.CharacterComponent
{
    public class CharacterModuleTests : IClassFixture<ResFactoryFixture>
    {
        private readonly ResFactoryFixture fixture;

        public CharacterModuleTests(ResFactoryFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// A character bundle (a role whose Animator sits on a child) on the resource server; the character built from it.
        /// </summary>
        private Character Download(string name)
        {
            // The bundle is JSON naming a root object with the given name and one Body child
            // carrying an Animator, so the built object is named after the root.
            string bundle = "{\"" + name + "\":{\"name\":\"" + name + "\",\"children\":[{\"name\":\"Body\",\"components\":[{\"type\":\"UnityEngine.Animator\"}]}]}}";
            string id = fixture.Platform.Publish(name, name + ".assetbundle", Encoding.UTF8.GetBytes(bundle));
            Character character = null;
            string error = null;
            var data = new CharacterData { Url = id, CharacterPluginType = CharacterPluginEnum.CHARACTERPLUGIN_2 };
            CharacterModule.Instance.DownloadCharacter(data, (c, e) => { character = c; error = e; }, null);
            ResourceServerFixture.RunFramesUntil(() => character != null || error != null);
            // Passing the error as the assertion message shows the reason in the output when the
            // download fails.
            Assert.True(character != null, error);
            return character;
        }

        /// <summary>
        /// One of the Animator's clip events, as the host raises it while the clip plays.
        /// </summary>
        private static void Event(Component animator, string name)
        {
            // RequireReceiver makes Unity report an error if nothing on the object handles
            // OnAnimEvent, so a missing handler is not silently ignored.
            animator.gameObject.SendMessage("OnAnimEvent", name, SendMessageOptions.RequireReceiver);
        }

        [Fact]
        public void ACharacterIsDownloadedByItsResourceIdAndBuilt()
        {
            Character character = Download("Tesla");

            Assert.Equal("Tesla(Clone)", character.CharacterObj.name);
            // The character's filePath must equal the local path the resource cache gives for the
            // same id.
            Assert.Equal(fixture.Download(character.Data.Url).LocalPath, character.Data.filePath);
            Assert.NotNull(character.CharacterObj.transform.Find("Body").GetComponent<Animator>());
        }

        [Fact]
        public void ACharacterWhoseResourceIsNotOnTheServerReportsAFailedDownload()
        {
            Character character = null;
            string error = null;
            // A fresh GUID is never published, so the server cannot serve it.
            var data = new CharacterData { Url = System.Guid.NewGuid().ToString(), CharacterPluginType = CharacterPluginEnum.CHARACTERPLUGIN_2 };
            CharacterModule.Instance.DownloadCharacter(data, (c, e) => { character = c; error = e; }, null);
            ResourceServerFixture.RunFramesUntil(() => character != null || error != null);

            Assert.Null(character);
            Assert.Equal("Create Character failed!", error);
        }

        [Fact]
        public void AnAnimationPlaysThroughItsClipEventsAndEndsCompleteOrInterrupted()
        {
            Character character = Download("Nova");
            CharacterAnimationBehaviour behaviour = CharacterModule.Instance.InitAnimationComponent(character.CharacterObj);
            // wave and talk both name idle as their last argument, which matches the switch to
            // idle after wave ends.
            AnimationManager.Instance.AddAnimations(new List<CharacterAnimation>
            {
                new CharacterAnimation("wave", "Wave_01", 3, "idle"),
                new CharacterAnimation("idle", "Idle_01", 1, "idle"),
                new CharacterAnimation("talk", "Talk_01", 5, "idle")
            });
            behaviour.SetAnimatorController(new RuntimeAnimatorController());
            // idle is left out of this list, and playing it further down ends in the error
            // callback with "id not exist".
            behaviour.SetAnimationList(new List<string> { "wave", "talk" });
            var ends = new List<AnimationEndType>();
            // Starting at -1 lets the assertion on 0 show that the start callback really ran.
            float started = -1f;
            string error = null;

            behaviour.PlayAniamtion("wave", l => started = l, 0, ends.Add);
            ResourceServerFixture.RunFramesUntil(() => behaviour.CurAnimation != null);
            Event(behaviour, "wave_start");
            Event(behaviour, "wave_end");
            // After the end event, wave reports one complete end and the behaviour moves on to
            // idle.
            ResourceServerFixture.RunFramesUntil(() => behaviour.CurAnimation.ID == "idle");

            Assert.Equal(0f, started);
            Assert.Equal(new List<AnimationEndType> { AnimationEndType.complete }, ends);

            behaviour.PlayAniamtion("talk", null, 1, ends.Add);
            ResourceServerFixture.RunFramesUntil(() => behaviour.CurAnimation.ID == "talk");
            Event(behaviour, "talk_start");
            // Starting wave while talk is running ends talk as interrupt, which gives the second
            // entry in ends.
            behaviour.PlayAniamtion("wave", null, 1, ends.Add);
            ResourceServerFixture.RunFramesUntil(() => behaviour.CurAnimation.ID == "wave");
            behaviour.PlayAniamtion("idle", null, 0, null, e => error = e);

            Assert.Equal(new List<AnimationEndType> { AnimationEndType.complete, AnimationEndType.interrupt }, ends);
            Assert.Contains("id not exist", error);
            // Release is called so that the animations registered here do not carry into other
            // tests.
            AnimationManager.Instance.Release();
        }
    }
}
