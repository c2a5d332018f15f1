using AIAssistant;
using AIAssistantComponent;
using AIAssistantPlugin;
using Autofac;
using CalsaVoCommon;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using Tests.AIAssistant;
using Tests.Resources;
using UnityEngine;
using Xunit;

namespace Tests.AIAssistantPlugin
{
    // A saved AI presenter element (015) rebuilt by the factory the scene loader finds in the container under its tag
    // (069) in the program's container, over the AI assistant started as the editor starts it (080): its character built under it.
    [Collection(AIAssistantFixture.Collection)]
    public class AIAssistantFactoryTests
    {
        private readonly AIAssistantFixture fixture;

        public AIAssistantFactoryTests(AIAssistantFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ASavedPresenterIsRebuiltWithItsColliderAndCharacterAndSavesItsColliderBack()
        {
            var saved = new ItemDataAIAssistant
            {
                characterData = new CharacterDataEx { Name = "Ada" },
                ColliderCenter = new Vector3(0f, 1f, 0f),
                ColliderSize = new Vector3(1f, 2f, 1f),
            };
            var page = new GameObject("Page");
            // The AI assistant's data folder (its character bundles), as the program's data path holds it.
            string assets = Application.dataPath;
            Application.dataPath = fixture.Data;
            try
            {
                DependencyInjection.Init();
                BaseInstance made = null;
                DependencyInjection.Container.ResolveKeyed<IElementFactory>("ItemAIAssistant").Create(DataConvertUtility.ConvertInstanceToJsonString(saved), page, i => made = i);
                var item = Assert.IsType<ItemAIAssistant>(made);

                Assert.Same(page.transform, item.Root.transform.parent);
                Assert.Equal("NPC", item.Root.tag);
                Assert.Equal(new Vector3(1f, 2f, 1f), item.Root.GetComponent<BoxCollider>().size);
                Assert.Equal(2, item.itemAIAAssistantData.resids.Count);
                ResourceServerFixture.RunFramesUntil(() => item.character != null);
                Assert.Equal("Ada", item.character.DataEx.Name);
                Assert.Same(item.Root.transform, item.character.CharacterObj.transform.parent);

                item.Root.GetComponent<BoxCollider>().size = new Vector3(2f, 3f, 2f);
                item.SyncData();
                Assert.Equal(new Vector3(2f, 3f, 2f), item.itemAIAAssistantData.ColliderSize);
            }
            finally
            {
                Application.dataPath = assets;
                Object.DestroyImmediate(page);
            }
        }
    }
}
