/*
 * Checks that a role made in the avatar editor is built by the character module. A role XML with
 * one Body part is put on the avatar fixture's server, and the module's assembly is registered so
 * the scene can find its factories. CreateCharacter is then awaited by running frames. The scenes
 * that exist before the call are recorded, so the one the call creates can be deleted afterwards.
 */
using System.Linq;
using System.Text;
using CharacterComponent;
using Tests.HDAvatarEditer;
using Tests.Resources;
using Xunit;
using Character = CharacterComponent.Character;

namespace Tests.CharacterComponent
{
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
            // Put returns the id under which the role file is served; that id becomes the Url
            // passed to CreateCharacter.
            string role = fixture.Put("Iris.xml", "config_realistic", Encoding.UTF8.GetBytes(AvatarFixture.RoleXml("Iris", "Body", "Body01.assetbundle")));
            // The program's assemblies, as the shell's start hands them to the assembly manager (the scene's factories are found there).
            global::AssemblyManager.AssemblyMgr.Instance.AddAssembly(typeof(CharacterModule).Assembly);
            var scenes = SceneMgr.SceneManager.Instance.Scenes.ToList();
            Character character = null;
            string error = null;
            try
            {
                CharacterModule.Instance.CreateCharacter(new CharacterData { Url = role, CharacterPluginType = CharacterPluginEnum.CHARACTERPLUGIN_2 }, (c, e) => { character = c; error = e; });
                // Here an empty error string counts as no result yet; waiting ends only on a
                // character or a non-empty error.
                ResourceServerFixture.RunFramesUntil(() => character != null || !string.IsNullOrEmpty(error));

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
    }
}
