/*
 * Exercises the AI assistant that the shared collection fixture has started, with its character
 * already made current. The tests cover a greeting, a queued move and a speech ordered through one
 * log; semantics sorted by priority; a speech whose file does not exist; settings saved and read
 * back; a message parsed into speech plus animation; and an AnimationBlender's end reporting, with
 * its clips cached and with a clip that cannot yet be found. All tests share one fixture instance,
 * so settings one test saves stay in the fixture's data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AIAssistant;
using GarreLor;
using MessageCommandFrame;
using Tests.Resources;
using UnityEngine;
using Xunit;
using AnimationEndType = CharacterComponent.AnimationEndType;

namespace Tests.AIAssistant
{
    [Collection(AIAssistantFixture.Collection)]
    public class AIAssistantTests
    {
        private readonly AIAssistantFixture fixture;

        public AIAssistantTests(AIAssistantFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ThePresentersGreetingMoveAndSpeechRunInTurn()
        {
            CharacterEx ada = CharacterModuleManager.Instance.CurCharacter;
            Assert.Equal("Ada", ada.DataEx.Name);
            var log = new List<string>();
            // Greet is the third row of the fixture's character animation table, which points at
            // animation 3, Wave, so the loop waits until the current animation id is "3".
            CommandInternal.PlayAnimation("Greet", "0", "", c => log.Add("greet start"), c => log.Add("greet end"));
            ResourceServerFixture.RunFramesUntil(() => ada.AnimBehaviour.CurAnimation?.ID == AIAssistantFixture.Wave.ToString());
            // The greeting's clip events, as the Animator raises them while the clip plays.
            ada.AnimBehaviour.gameObject.SendMessage("OnAnimEvent", "wave_start", SendMessageOptions.RequireReceiver);
            // RequireReceiver makes Unity report an error when no component on the object handles
            // OnAnimEvent, so a missing handler does not pass silently.
            ada.AnimBehaviour.gameObject.SendMessage("OnAnimEvent", "wave_end", SendMessageOptions.RequireReceiver);
            ResourceServerFixture.RunFramesUntil(() => log.Contains("greet end"));
            // The move is a command with one position action, built and then put on the invoker's
            // queue; the speech is issued right after it, yet the log must show it starting only
            // once the move is done.
            var move = new MessageCommandFrame.MessageCommand();
            move.AddAction(new CharacterPositionChangeAction(new Vector3(2f, 0f, 1f)));
            move.OnCommandComplete += c => log.Add("moved");
            move.Build();
            MessageCommandInvoker.Instance.CommandEnqueue(move, "");
            CommandInternal.Speek("Hello, I am Ada.", false, "", "", () => log.Add("speech start"), c => log.Add("speech end"), e => log.Add(e));
            ResourceServerFixture.RunFramesUntil(() => log.Contains("speech end"));

            // Comparing the whole list checks that each callback ran exactly once and that they
            // ran in the order greeting, move, speech.
            Assert.Equal(new List<string> { "greet start", "greet end", "moved", "speech start", "speech end" }, log);
            Assert.Equal(new Vector3(2f, 0f, 1f), ada.CharacterObj.transform.localPosition);
            // The speech is played through an AudioSource on the character object; a clip longer
            // than half a second shows real audio was loaded.
            Assert.True(ada.CharacterObj.GetComponent<AudioSource>().clip.length > 0.5f);
        }

        [Fact]
        public void ASemanticWithAPriorityIsTakenBeforeOneWithout()
        {
            var message = new Command();
            // The speech semantic has no priority, while the animation's name slot carries
            // priority 2.
            message.CreateFromMemory("{\"rc\":0,\"text\":\"hi\",\"service\":\"3D\",\"semantic\":["
                + "{\"intent\":\"3D_Character_Speech\",\"slots\":[{\"key\":\"speechText\",\"normValue\":\"Nice to meet you.\"}]},"
                + "{\"intent\":\"3D_Character_Animation\",\"slots\":[{\"key\":\"name\",\"normValue\":\"Greet\",\"priority\":\"2\"}]}]}");
            var groups = new List<List<CommandSemantic>>();
            // SortByPriority fills groups through ref; comparing the first semantic of each group
            // shows the prioritised animation group placed before the speech.
            CmdParseUtil.SortByPriority(ref groups, message.CommandMsg.GetSemantics());

            Assert.Equal(new[] { "3D_Character_Animation", "3D_Character_Speech" }, groups.ConvertAll(g => g[0].Intent));
        }

        [Fact]
        public void ASpeechFromAMissingFileEnds()
        {
            bool ended = false;
            // No file is written at this path, so the test checks that the end callback still
            // fires when the audio cannot be loaded; the other optional arguments keep their
            // defaults.
            CommandInternal.Speek3(System.IO.Path.Combine(fixture.Data, "missing.wav"), onEnd: c => ended = true);
            ResourceServerFixture.RunFramesUntil(() => ended);

            Assert.True(ended);
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            // These values come from the Setting.ini the fixture wrote; three fields are then
            // changed in memory only.
            SettingData settings = ConfigManager.Instance.SettingData;
            Assert.False(settings.InitCharacterModule);
            Assert.Equal("ada", settings.UserName);
            settings.UserName = "grace";
            settings.DefaultCharacterID = 12;
            settings.EnablePolling = true;

            // Loading replaces the SettingData object (checked by NotSame), so the checks below
            // read reloaded values: the three changes survive, and InitCharacterModule stays
            // false.
            ConfigManager.Instance.SaveSettingData();
            ConfigManager.Instance.LoadConfigData();

            Assert.NotSame(settings, ConfigManager.Instance.SettingData);
            Assert.Equal("grace", ConfigManager.Instance.SettingData.UserName);
            Assert.Equal(12, ConfigManager.Instance.SettingData.DefaultCharacterID);
            Assert.True(ConfigManager.Instance.SettingData.EnablePolling);
            Assert.False(ConfigManager.Instance.SettingData.InitCharacterModule);
        }

        [Fact]
        public void AMessageIsParsedIntoASpeechThatPlaysItsAnimation()
        {
            CharacterEx ada = CharacterModuleManager.Instance.CurCharacter;
            string message = "{\"rc\":0,\"text\":\"hi\",\"service\":\"3D\",\"semantic\":["
                + "{\"intent\":\"3D_Character_Speech\",\"slots\":[{\"key\":\"speechText\",\"normValue\":\"Nice to meet you.\"}]},"
                + "{\"intent\":\"3D_Character_Animation\",\"slots\":[{\"key\":\"name\",\"normValue\":\"Greet\"}]}]}";
            string spoken = null;
            var played = new List<string>();
            bool done = false;
            // OnSpeak is a local function so that the same delegate can be removed in finally;
            // otherwise later speeches would keep writing into this test's variable.
            AudioPlayerManager.Instance.OnSpeakStart += OnSpeak;
            void OnSpeak(string text, float length) => spoken = text;
            try
            {
                CommandInternal.ExecuteMessage(message, "", null, c => done = true);
                // The animations played while the speech is heard.
                ResourceServerFixture.RunFramesUntil(() =>
                {
                    // Animation ids are sampled only after the speech has started, so played holds
                    // what ran while it was heard, and Contains needs the Wave id among them.
                    if (spoken != null)
                    {
                        played.Add(ada.AnimBehaviour.CurAnimation?.ID);
                    }
                    return done;
                });
            }
            finally
            {
                AudioPlayerManager.Instance.OnSpeakStart -= OnSpeak;
            }

            Assert.Equal("Nice to meet you.", spoken);
            Assert.Contains(AIAssistantFixture.Wave.ToString(), played);
        }

        [Fact]
        public void ABlendedAnimationThatHasPlayedItsCountReportsItsEndOnlyOnce()
        {
            // A character's four clips, kept in the resource cache as the editor keeps its presenters' clips.
            var slots = new Dictionary<string, string>();
            // Each slot gets its own file, saved into the resource cache; the cache key returned
            // is what the slot maps to.
            foreach (string slot in new[] { "Idle", "Entrance", "Exeunt", "Talk" })
            {
                string file = Path.Combine(fixture.Data, "blended-" + slot + ".assetbundle");
                File.WriteAllText(file, "{\"" + slot + "\":{\"type\":\"UnityEngine.AnimationClip\"}}");
                Dictionary<string, string> saved = null;
                ResFactory.Instance.SaveLocalResourceToCache(file, (cached, error) => saved = cached);
                ResourceServerFixture.RunFramesUntil(() => saved != null);
                slots.Add(slot, Assert.Single(saved).Key);
            }
            string url = "blended-" + Guid.NewGuid().ToString("N");
            // The slots are registered under a unique url in the shared animation data so the
            // blender can find them; finally removes the entry so other tests never see it.
            CharacterAnimationData.Instance.DtAnimation.Add(url, slots);
            var animator = new GameObject("Blended").AddComponent<Animator>();
            animator.runtimeAnimatorController = new AnimatorOverrideController();
            try
            {
                var blender = new AnimationBlender(animator);
                bool loaded = false;
                blender.Initialize(url, () => loaded = true);
                ResourceServerFixture.RunFramesUntil(() => loaded);
                var ends = new List<AnimationEndType>();

                // Entrance is played with a count of 1, and ends.Add receives each end the blender
                // reports.
                blender.Play(slots["Entrance"], 1, ends.Add);
                // The states the controller then goes through, each seen by the blender's per-frame check: the entrance,
                // back to idle, later a talk and idle again.
                foreach (string state in new[] { "Entrance", "Idle", "Talk", "Idle" })
                {
                    animator.Play(state);
                    blender.TrackAnim();
                }

                // Leaving Entrance for Idle completes the single play; the later Talk and Idle
                // visits must not report it again, so exactly one complete is expected.
                Assert.Equal(new List<AnimationEndType> { AnimationEndType.complete }, ends);
            }
            finally
            {
                CharacterAnimationData.Instance.DtAnimation.Remove(url);
                UnityEngine.Object.DestroyImmediate(animator.gameObject);
            }
        }

        [Fact]
        public void ABlendedAnimationPlayedWhileItsClipIsStillLoadingPlaysAndReportsItsEnd()
        {
            string url = "loading-" + Guid.NewGuid().ToString("N");
            string entrance = Guid.NewGuid().ToString();
            // The entrance id is a fresh Guid that was never saved to the cache, so its clip
            // cannot be found when Play is called.
            CharacterAnimationData.Instance.DtAnimation.Add(url, new Dictionary<string, string> { { "Entrance", entrance } });
            var animator = new GameObject("Loading").AddComponent<Animator>();
            animator.runtimeAnimatorController = new AnimatorOverrideController();
            try
            {
                var blender = new AnimationBlender(animator);
                // As a presenter starts it, with no wait for its clips.
                blender.Initialize(url);
                var ends = new List<AnimationEndType>();

                // Play runs straight after Initialize, with no frame run for loading; the two
                // state visits must still yield exactly one complete.
                blender.Play(entrance, 1, ends.Add);
                foreach (string state in new[] { "Entrance", "Idle" })
                {
                    animator.Play(state);
                    blender.TrackAnim();
                }

                Assert.Equal(new List<AnimationEndType> { AnimationEndType.complete }, ends);
            }
            finally
            {
                CharacterAnimationData.Instance.DtAnimation.Remove(url);
                UnityEngine.Object.DestroyImmediate(animator.gameObject);
            }
        }
    }
}
