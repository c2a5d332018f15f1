/*
 * Holds one cached resource entry, mostly as string fields, and checks whether a requested model
 * refers to it, either exactly through ExactMatch or by resource ID alone through FuzzyMatch.
 */
using System;

namespace GarreLor {
    class ResCacheData {
        /// <summary>
        /// 任务ID
        /// </summary>
        public string m_TaskID { set; get; }

        /// <summary>
        /// 资源ID
        /// </summary>
        public string m_ResID { set; get; }

        /// <summary>
        /// Lod 等级
        /// </summary>
        public string m_LodValue { set; get; }
        /// <summary>
        /// 资源类别：html...
        /// </summary>
        public string m_Category { set; get; }
        /// <summary>
        /// 平台：windows, ios ...
        /// </summary>
        public string m_Platform { set; get; }
        /// <summary>
        /// 资源目录：
        /// </summary>
        public string m_FilePath { set; get; }
        /// <summary>
        /// 资源版本
        /// </summary>
        public string m_Version { set; get; }
        /// <summary>
        /// 资源发布时间，对应：publishInfo中的created
        /// </summary>
        public DateTime m_CreateTime { set; get; }

        /// <summary>
        /// MD5
        /// </summary>
        public string m_MD5 { set; get; }
        public bool m_IsLogo { set; get; }
        public bool m_IsLocal { set; get; }
        public string m_Style { set; get; }
        /// <summary>
        /// 构造
        /// </summary>
        public ResCacheData() {
        }
        /// <summary>
        /// Style and Lod are compared through ToString against the stored strings, so both sides
        /// must use the same spelling; all four checks must pass for true.
        /// </summary>
        public bool ExactMatch(BasicModel model) {
            bool ret = false;
            // Changes the caller's model: a null or empty Category becomes the name of
            // FileCategory.NONE, so it then matches entries stored with that category.
            if (string.IsNullOrEmpty(model.Category)) {
                model.Category = FileCategory.NONE.ToString();
            }
            if (m_ResID == model.ResourceId) {
                if (m_Style == model.resStyle.ToString()) {
                    if (m_LodValue == model.Lod.ToString()
                    && m_Category == model.Category) {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// True whenever the resource IDs are equal, even when style, LOD or category differ.
        /// </summary>
        public bool FuzzyMatch(BasicModel model) {
            bool ret = false;
            if (model.ResourceId == m_ResID) {
                ret = true;
            }
            return ret;
        }
    }
}
