/*
 * Loads a list of per-category list styles from a JSON config under Unity's streaming assets and
 * caches it in a static field. The first read of Styles calls LoadConfig. On Android the file is
 * fetched through WWW; elsewhere it is read from disk. The text is then deserialized with Json.NET
 * into Lv1Style entries, each holding its own Lv2Style entries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using EltaTix.ResourcesCenterData.DataModel;
using SylaTec;
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// 资源样式
    /// </summary>
    public class ResourceListStyle
    {
        [System.Serializable]
        public class SpacingEntry
        {
            public int x;
            public int y;

            public SpacingEntry(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }
        [System.Serializable]
        public class Lv1Style
        {
            public string Name;// 二级菜单样式 1
            public ResourceCategory Category;// 二级菜单样式 2
            public int WindowWidth;//左侧资源列表 宽度
            public List<Lv2Style> Lv2Styles; // 资源显示格式
        }
        [System.Serializable]
        public class Lv2Style
        {
            public string Name;// 格式目录 1
            public string Type;// 格式目录 2
            public int ColumnCount; // 列表 显示列数
            public SpacingEntry Spacing; // 列表 间距
        }

        /// <summary>
        /// Cached result that stays null until the first Styles read; any later read repeats the
        /// load for as long as the field is still null.
        /// </summary>
        private static List<Lv1Style> _styles;
        public static List<Lv1Style> Styles
        {
            get
            {
                if (_styles == null)
                {
                    _styles = LoadConfig();
                }
                return _styles;
            }
        }

        private static List<Lv1Style> LoadConfig()
        {
            string retText = string.Empty;
            string filePath = Application.streamingAssetsPath + "/Config/PPTResourcesListStyle.config";
            // On Android the streaming assets path lies inside the packaged app, so System.IO
            // cannot read it and the file is fetched through WWW instead.
            if (PlatformUtility.IsAndroid)
            {
                retText = WWWGetConfig(filePath);
            }
            else
            {
                retText = System.IO.File.ReadAllText(filePath);
            }
            _styles = JsonConvert.DeserializeObject<List<Lv1Style>>(retText);
            return _styles;
        }

        private static string WWWGetConfig(string path)
        {
            using (WWW www = new WWW(path))
            {
                // Spins on the calling thread until the request finishes, which makes the read
                // synchronous; on error it logs and falls through to return an empty string.
                while (!www.isDone) { }
                if (www.error == null)
                {
                    return www.text;
                }
                else
                {
                    Debug.LogError("LoadConfig Error:" + www.error);
                }
            }
            return string.Empty;
        }
    }
}
