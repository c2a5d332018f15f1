/*
 * Checks that the character component builds edited roles. One role comes from a file the shared
 * avatar fixture serves and is loaded through CreateCharacter. The other is the built-in
 * presenter, loaded twice through DownloadCharacter from a config under a data folder of its own.
 * Both tests wait on the load's callback, which gives a character or an error, by running frames
 * until either arrives.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CharacterComponent;
using Tests.HDAvatarEditer;
using Tests.Resources;
using UnityEngine;
using Xunit;
using Character = CharacterComponent.Character;

namespace Tests.CharacterComponent
{
    /// <summary>
    /// Joins the AvatarFixture collection, so it shares that fixture and does not run in parallel
    /// with the collection's other tests.
    /// </summary>
    [Collection(AvatarFixture.Collection)]
    public class EditedRoleTests
    {
        private readonly AvatarFixture fixture;

        public EditedRoleTests(AvatarFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void AnEditedRoleIsBuiltOnASceneNodeByTheAvatarFactory()
        {
            string role = fixture.Put("Iris.xml", "config_realistic", Encoding.UTF8.GetBytes(AvatarFixture.RoleXml("Iris", "Body", "Body01.assetbundle")));
            // The program's assemblies, as the shell's start hands them to the assembly manager (the scene's factories are found there).
            global::AssemblyManager.AssemblyMgr.Instance.AddAssembly(typeof(CharacterModule).Assembly);
            // A snapshot of the scenes before loading, so finally deletes only the scenes the load
            // added.
            var scenes = SceneMgr.SceneManager.Instance.Scenes.ToList();
            Character character = null;
            string error = null;
            try
            {
                CharacterModule.Instance.CreateCharacter(new CharacterData { Url = role, CharacterPluginType = CharacterPluginEnum.CHARACTERPLUGIN_2 }, (c, e) => { character = c; error = e; });
                ResourceServerFixture.RunFramesUntil(() => character != null || !string.IsNullOrEmpty(error));

                // The error text is the failure message, so a refused load shows why.
                Assert.True(character != null, error);
                var built = character.CharacterObj.GetComponent<global::HDAvatarEditer.Character>();
                Assert.Equal("Iris", built.CharacterSerializedata.RoleName);
                Assert.Equal("Body", built.AvatarRole.ModelsInBody.Single().PartName);
            }
            finally
            {
                // The role's scene (which the component keeps no handle of) is deleted with its node.
                SceneMgr.SceneManager.Instance.Scenes.Except(scenes).ToList().ForEach(SceneMgr.SceneManager.Instance.DeleteScene);
            }
        }

        [Fact]
        public void TheBuiltInPresenterIsBuiltFromItsConfigAgainOnASecondLoad()
        {
            // The presenter's bundled config, in a data folder of its own.
            string data = Path.Combine(fixture.Res.Platform.Folder, "presenter");
            string config = Path.Combine(data, "StreamingAssets", "ThirdPlugins", "AIAssistant", "Config");
            Directory.CreateDirectory(config);
            File.WriteAllText(Path.Combine(config, "tesla.xml"), AvatarFixture.RoleXml("tesla", "Body", "Body01.assetbundle"));
            var character = new CharacterData { Url = "60b10226-6ad4-4c42-87fd-0476426782b8", CharacterPluginType = CharacterPluginEnum.CHARACTERPLUGIN_2 };
            string assets = Application.dataPath;
            var errors = new List<string>();
            for (int load = 0; load < 2; load++)
            {
                Character built = null;
                string error = null;
                // The data folder points at the presenter's folder only for the DownloadCharacter
                // call and is put back even if the call throws, so nothing after it sees the
                // temporary folder.
                Application.dataPath = data;
                try
                {
                    CharacterModule.Instance.DownloadCharacter(character, (c, e) => { built = c; error = e; }, null);
                }
                finally
                {
                    Application.dataPath = assets;
                }
                ResourceServerFixture.RunFramesUntil(() => built != null || !string.IsNullOrEmpty(error));
                errors.Add(error);
                if (built != null)
                {
                    Object.Destroy(built.CharacterObj);
                }
            }

            // Each load is expected to report an empty error, not null, meaning the second load of
            // the same presenter succeeds like the first.
            Assert.Equal(new[] { "", "" }, errors);
        }
    }
}
