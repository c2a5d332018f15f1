using System;
using System.IO;
using AIAssistant;
using DataMaker;
using Tests.Resources;
using UnityEngine;

namespace Tests.AIAssistant
{
    /// <summary>
    /// The AI assistant started as the editor starts it (AIAssistantManager.PreInitialize) over a data folder the test makes:
    /// its settings (Setting.ini), its tables (ResourcesData.bytes: one character, Ada, with idle, talk and wave animations),
    /// the character's bundle and the animator controller bundle; its character built and made current.
    /// </summary>
    public sealed class AIAssistantFixture : IDisposable
    {
        /// <summary>The tests that share the one started AI assistant (a second start would re-initialise it against another server).</summary>
        public const string Collection = "AI assistant";

        public const int Idle = 1, Talk = 2, Wave = 3;

        public AIAssistantFixture()
        {
            Res = new ResFactoryFixture();
            Data = Path.Combine(Res.Platform.Folder, "data");
            string plugin = Path.Combine(Data, "StreamingAssets", "ThirdPlugins", "AIAssistant");
            Directory.CreateDirectory(Path.Combine(plugin, "Config"));
            Directory.CreateDirectory(Path.Combine(plugin, "AssetBundle", "Windows", "roles"));
            File.WriteAllText(Path.Combine(plugin, "Config", "Setting.ini"), "[Setting]\r\nInitCharacterModule = False\r\nUserName = ada\r\n");
            File.WriteAllBytes(Path.Combine(plugin, "Config", "ResourcesData.bytes"), Tables());
            File.WriteAllText(Path.Combine(plugin, "AssetBundle", "Windows", "roles", "ada.assetbundle"),
                "{\"ada\":{\"name\":\"ada\",\"children\":[{\"name\":\"Body\",\"components\":[{\"type\":\"UnityEngine.Animator\"}]}]}}");
            File.WriteAllText(Path.Combine(plugin, "AssetBundle", "Windows", "normalanimatorcontroller"),
                "{\"AdaController\":{\"type\":\"UnityEngine.RuntimeAnimatorController\"}}");
            string assets = Application.dataPath;
            Application.dataPath = Data;
            try
            {
                AIAssistantManager.Instance.PreInitialize(new LaunchParams());
                // As the slide's AI assistant (015) asks for its character and the editor (071) makes it the current one.
                var ada = new CharacterSwitchData();
                ada.SetName("Ada");
                ada.SetGuid(CharacterModuleManager.Instance.LocalCharacterDataSet.GetCharacterDataByName("Ada").Url);
                CharacterModuleManager.Instance.GenerateCharacter(ada, new GameObject("AICharacter").transform, c => CharacterModuleManager.Instance.CurCharacter = c);
                ResourceServerFixture.RunFramesUntil(() => CharacterModuleManager.Instance.CurCharacter != null);
            }
            finally
            {
                Application.dataPath = assets;
            }
        }

        public ResFactoryFixture Res { get; }

        public string Data { get; }

        /// <summary>
        /// The tables as the data maker writes them: a block a table (its name, its size, its rows).
        /// </summary>
        private static byte[] Tables()
        {
            var file = new ByteArray();
            Block(file, "AnimationResTemplate", rows =>
            {
                Animation(rows, Idle, "Idle_01", 1, -1);
                Animation(rows, Talk, "Talk_01", 2, Idle);
                Animation(rows, Wave, "Wave_01", 3, Idle);
            });
            Block(file, "CharacterAnimationTemplate", rows =>
            {
                int id = 1;
                foreach (var type in new[] { "Idle", "Talk", "Greet" })
                {
                    rows.writeInt(id);
                    rows.writeString("7");
                    rows.writeString(type);
                    rows.writeString((id++).ToString());
                }
            });
            Block(file, "CharacterTemplate", rows =>
            {
                rows.writeInt(7);
                rows.writeString("Ada");
                rows.writeString("");
                rows.writeString("ada");
                rows.writeInt(2);
                rows.writeBoolean(true);
                rows.writeInt(1);
                rows.writeInt(0);
                rows.writeString("AdaController");
                rows.writeString("(0,1,0)");
                rows.writeString("(1,2,1)");
                rows.writeString("(0,0,0),(0,0,0,1),(1,1,1)");
            });
            return file.ToArray();
        }

        private static void Block(ByteArray file, string table, Action<ByteArray> write)
        {
            var rows = new ByteArray();
            write(rows);
            byte[] bytes = rows.ToArray();
            file.writeString(table);
            file.writeInt(bytes.Length);
            file.writeBytes(bytes);
        }

        private static void Animation(ByteArray rows, int id, string name, int index, int transition)
        {
            rows.writeInt(id);
            rows.writeString(name);
            rows.writeString("");
            rows.writeInt(index);
            rows.writeInt(transition);
        }

        public void Dispose()
        {
            AIAssistantManager.Instance.Release();
            // The paths (taken once, from this fixture's data folder) and the character table read from there forgotten, so a
            // later start in this process (the editor's) reads its own, as a new process would.
            typeof(StrConfig).TypeInitializer.Invoke(null, null);
            typeof(CharacterModuleManager).GetField("_localCharacterDataSets", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(CharacterModuleManager.Instance, null);
            Res.Dispose();
        }
    }

    [Xunit.CollectionDefinition(AIAssistantFixture.Collection)]
    public class AIAssistantCollection : Xunit.ICollectionFixture<AIAssistantFixture>
    {
    }
}
