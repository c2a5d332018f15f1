using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using _3DPPT_IMAGE;

namespace EltaTix.UI.PhotoWallEditor
{
    /// <summary>
    /// The photo wall's style table, in the order the style lists show it: for each show type that has a style
    /// (054's PWAnimCommon), its PWAnimData, and the texts that explain the styles. Read once, on first use, from
    /// PhotoWall/pwconfig.json in the image plug-in's folder, beside the photo frames' PhotoFrame/pfconfig.json;
    /// without that file the table is empty.
    /// </summary>
    public static class PWAnimStyleData
    {
        private class Table
        {
            public Dictionary<PhotoWallShowType, PWAnimData> PWAnimDatas;
            public List<string> PWanimExplainls;
        }

        private static Table _table;

        public static Dictionary<PhotoWallShowType, PWAnimData> PWAnimDatas
        {
            get { return Load().PWAnimDatas; }
        }

        public static List<string> PWanimExplainls
        {
            get { return Load().PWanimExplainls; }
        }

        private static Table Load()
        {
            if (_table == null)
            {
                string path = string.Format("{0}/PhotoWall/pwconfig.json", Singleton<ImageCompInitialize>.Instance.imageFramePath);
                Table table = null;
                if (File.Exists(path))
                {
                    table = JsonConvert.DeserializeObject<Table>(File.ReadAllText(path));
                }
                else
                {
                    UnityEngine.Debug.LogWarning("PWAnimStyleData: no photo wall style table at " + path);
                }
                table = table ?? new Table();
                table.PWAnimDatas = table.PWAnimDatas ?? new Dictionary<PhotoWallShowType, PWAnimData>();
                table.PWanimExplainls = table.PWanimExplainls ?? new List<string>();
                _table = table;
            }
            return _table;
        }
    }
}
