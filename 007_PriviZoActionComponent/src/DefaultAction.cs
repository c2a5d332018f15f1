using System.Collections.Generic;
using System.IO;
using LitJson;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// The default action table: which group and template each offered action (ActionTypeID) has. It is read once
    /// from DefaultAction.json in the action module's config folder, a JSON array of
    /// {"actionNumId": 1, "groupId": 1, "actionTemplateId": "Appear"}. Before the module is initialised, or when the
    /// file is missing, the list is empty and AllActionInfoDic is null.
    /// </summary>
    public class DefaultAction
    {
        public const string FileName = "DefaultAction.json";

        private static DefaultAction instance;
        public static DefaultAction Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DefaultAction();
                }
                return instance;
            }
        }

        private readonly List<UIListBarItemInfo> defaultActionInfoList = new List<UIListBarItemInfo>();
        private Dictionary<int, DefaultActionInfo> allActionInfoDic;
        private string readDir;

        public List<UIListBarItemInfo> DefaultActionInfoList
        {
            get
            {
                Load();
                return defaultActionInfoList;
            }
        }

        /// <summary>
        /// The rows by action number.
        /// </summary>
        public Dictionary<int, DefaultActionInfo> AllActionInfoDic
        {
            get
            {
                Load();
                return allActionInfoDic;
            }
        }

        /// <summary>
        /// The row of the action's template, or null.
        /// </summary>
        public DefaultActionInfo GetDefaultActionInfo(ActionData actionData)
        {
            foreach (UIListBarItemInfo item in DefaultActionInfoList)
            {
                DefaultActionInfo info = item as DefaultActionInfo;
                if (info != null && actionData != null && info.actionTemplateId == actionData.actionTemplateId)
                {
                    return info;
                }
            }
            return null;
        }

        private void Load()
        {
            string dir = ActionModule.Instance.ActionConfigFileDirPath;
            if (string.IsNullOrEmpty(dir) || dir == readDir)
            {
                return;
            }
            readDir = dir;
            string path = Path.Combine(dir, FileName);
            if (!File.Exists(path))
            {
                LogHelper.LogError("##Action Moudle LogError## default action table not found: " + path);
                return;
            }
            allActionInfoDic = new Dictionary<int, DefaultActionInfo>();
            foreach (DefaultActionInfo info in JsonMapper.ToObject<DefaultActionInfo[]>(File.ReadAllText(path)))
            {
                defaultActionInfoList.Add(info);
                allActionInfoDic[info.actionNumId] = info;
            }
        }
    }
}
