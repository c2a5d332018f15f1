using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace ShoeCore
{
    /// <summary>
    /// 鞋子信息配置
    /// </summary>
    public class JsonConfigManager
    {
        static JsonConfigManager _ins;

        public static JsonConfigManager singleton
        {
            get
            {
                if (_ins == null)
                {
                    _ins = new JsonConfigManager();
                }

                return _ins;
            }
        }

        public void InitJsonConfig()
        {
            foreach (var path in ConfigPathUtility.configPaths)
            {
                string json_str = System.IO.File.ReadAllText(path, System.Text.Encoding.Default);
                map_JsonFile.Add(System.IO.Path.GetFileNameWithoutExtension(path), json_str);
            }


            shoePartConfig = GetDatas<JsonConfig.ShoePartConfig>(System.IO.Path.GetFileNameWithoutExtension(ConfigPathUtility.ShoePartConfig));
            packageConfig = GetDatas<JsonConfig.PackageConfig>(System.IO.Path.GetFileNameWithoutExtension(ConfigPathUtility.ShoePackageConfig));

            map_JsonFile.Clear();
        }
        
        public void InitBindJsonConfig()
        {
            foreach (var path in ConfigPathUtility.configPaths)
            {
                string json_str = System.IO.File.ReadAllText(path, System.Text.Encoding.Default);
                map_JsonFile.Add(System.IO.Path.GetFileNameWithoutExtension(path), json_str);
            }

            shoeBindConfig = GetDatas<JsonConfig.ShoeBindConfig>(System.IO.Path.GetFileNameWithoutExtension(ConfigPathUtility.ShoeBindConfig));

            map_JsonFile.Clear();
        }

        public Dictionary<string, string> map_JsonFile = new Dictionary<string, string>();

        public JsonConfig.ShoePartConfig shoePartConfig;
        public JsonConfig.ShoeBindConfig shoeBindConfig;
        public JsonConfig.PackageConfig packageConfig;


        public T GetDatas<T>(string dataKey)
        {
            string map_str;
            map_JsonFile.TryGetValue(dataKey, out map_str);
            return LitJson.JsonMapper.ToObject<T>(map_str);
        }

        public JsonConfig.ShoePartData GetShoePartDataByType(System.Type ShoePart)
        {
            return shoePartConfig.shoeDatas.Find(x => x.type == ShoePart.Name);
        }

        public JsonConfig.ShoePartData GetShoePartDataByType(string ShoePart)
        {
            return shoePartConfig.shoeDatas.Find(x => x.type == ShoePart);
        }

        public string GetShoePartMorphNameByType(System.Type ShoePart, int index)
        {
            return shoePartConfig.shoeDatas.Find(x => x.type == ShoePart.Name).morphAnimName[index];
        }

        /// <summary>
        /// 没有找到就是-1
        /// </summary>
        /// <returns>morphIndex,subIndex</returns>
        public KeyValuePair<int, int> GetMorphIndexByBlendShapeName(System.Type ShoePart, string blendShapeName)
        {
            var morphAnimNames = shoePartConfig.shoeDatas.Find(x => x.type == ShoePart.Name).morphAnimName;
           
            var morphAnimName = morphAnimNames.Find(x => x.Contains(blendShapeName));

            if (morphAnimName != null && morphAnimName.Contains("|"))
            {
                string[] split_parts = morphAnimName.Split('|');

                return morphAnimName != null ? new KeyValuePair<int,int>(morphAnimNames.IndexOf(morphAnimName), split_parts[1] == blendShapeName ? 1 : 0) : new KeyValuePair<int, int>(-1 ,-1);
            }
            else
            {
                return morphAnimName != null ? new KeyValuePair<int, int>(morphAnimNames.IndexOf(morphAnimName), -1) : new KeyValuePair<int, int>(-1, -1);
            }
        }
    }
}
