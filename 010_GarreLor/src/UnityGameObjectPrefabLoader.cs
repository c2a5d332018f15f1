/*
 * Loads a prefab synchronously from Resources, turning a full file path into a Resources-relative
 * path without extension. LoadResource sets the delegate, loads, and calls ResLoaderFinish before
 * returning, and GetLoaderData puts the GameObject into TABLoaderData<GameObject>.
 */
using UnityEngine;

namespace GarreLor
{
    /// <summary>
    /// 配置的Prefab加载
    /// </summary>
    internal class UnityGameObjectPrefabLoader : ResLoader
    {
        protected GameObject m_go;

        /// <summary>
        ///  构造
        /// </summary>
        public UnityGameObjectPrefabLoader()
        {
            resLoaderData = new TABLoaderData<GameObject>();
        }
        public override LoaderResType GetResType()
        {
            return LoaderResType.Prefab;
        }

        protected override void GetLoaderData()
        {
            base.GetLoaderData();
            TABLoaderData<GameObject> gameObjectLoaderData = resLoaderData as TABLoaderData<GameObject>;
            if (null != gameObjectLoaderData)
            {
                if (null==m_go)
                    resLoaderData.errorMsg = "m_go is null";
                else
                {
                    gameObjectLoaderData.t = m_go;
                    resLoaderData.errorMsg = "";
                }
            }
        }

        public override void LoadResource(string path, DelegateLoadFinished dgLoadFinished)
        {
            SetDelegate(path, dgLoadFinished);
            // Resources.Load returns null when nothing is found at that path, which GetLoaderData
            // reports as "m_go is null".
            GameObject go = Resources.Load<GameObject>(RemoveResourcespath(path));
            m_go = go;
            // Finishing happens inside this call, before LoadResource returns to its caller.
            ResLoaderFinish();
        }

        /// <summary>
        /// 删除资源的根目录 转换为Resource里的相对目录（为了Resources.Load）
        /// </summary>
        /// <param name="sPath">输入全路径</param>
        /// <returns>返回Resources里的路径</returns>
        private static string RemoveResourcespath(string sPath)
        {
            //比较硬编码的方法
            string temp = sPath;
            // windows路径分割符
            //存储符合类型路径索引
            int windows1 = sPath.IndexOf(@"\Resources\");
            int windows2 = sPath.IndexOf(@"\Resources/");
            int windows3 = sPath.IndexOf(@"/Resources\");
            // unix路径分割符
            int unix = sPath.IndexOf(@"/Resources/");
            //取索引最大的
            int istart = Mathf.Max(windows1, windows2, windows3, unix);
            // The largest index is used so the last Resources folder in the path wins, and every
            // pattern is 11 characters long; "Assets/Resources/UI/Panel.prefab" matches at 6 and
            // is cut at 17 to "UI/Panel.prefab". With no match all indexes are -1 and the path is
            // kept whole.
            if (-1 < istart)
            {
                temp = sPath.Substring(istart + 11);
            }
            string ext = GetFileExtension.GetExtensionName(temp);
            //未获取到后缀则不处理
            if (!string.IsNullOrEmpty(ext))
            {
                // The extension returned by GetExtensionName is cut off by length, since
                // Resources.Load takes paths without extension.
                temp = temp.Substring(0, temp.Length - ext.Length);
            }
            return temp;

        }
    }
}
