/*
 * Bundles a SceneInfo and a ScenePackageData into one object stored as a JSON file. DumpToFile
 * serializes the whole instance through JsonConverter, and GetFromFile reads the text back;
 * GetFromFile throws if deserialization reports any error.
 */
using MultiLoader;
using System.IO;

namespace MultiLoader.SceneLoader
{

    public class SceneConfig
    {
        /// <summary>
        /// 场景包的配置信息
        /// </summary>
        public ScenePackageData PackageData { get; set; }

        public SceneInfo SceneData { get; set; }

        public SceneConfig(SceneInfo sceneInfo, ScenePackageData packageData)
        {
            SceneData = sceneInfo;
            PackageData = packageData;
        }
        /// <summary>
        /// 写入配置
        /// </summary>
        /// <param name="outPath"></param>
        public void DumpToFile(string outPath)
        {

            // Serializes this instance's public properties, so SceneData and PackageData both go
            // into one JSON object.
            string sceneContent = JsonConverter.ToBody(this);

            // Any existing file at outPath is overwritten.
            File.WriteAllText(outPath, sceneContent);
        }
        /// <summary>
        /// 从文件中读取
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static SceneConfig GetFromFile(string path)
        {
            return JsonConverter.FromBody<SceneConfig>(File.ReadAllText(path));
        }
       
    }
}
