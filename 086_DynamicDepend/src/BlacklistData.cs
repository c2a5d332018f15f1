/*
 * Plain classes that Json.NET maps to and from the record file: a list of entries, each holding a
 * folder path plus the dll names found there and their last write times as text.
 */
using System.Collections.Generic;

namespace DynamicDepend
{
    public class BlackListData
    {
        /// <summary>
        /// 黑名单
        /// </summary>
        public List<ConfigData> Config { get; set; }
    }


    public class ConfigData
    {
        /// <summary>
        /// 模块
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 不可见程序集
        /// </summary>
        public List<DllData> Dlls { get; set; }
    }

    public class DllData
    {
        /// <summary>
        /// 程序集
        /// </summary>
        public string DllName { get; set; }
        /// <summary>
        /// 最近修改时间
        /// </summary>
        public string ModifyDate { get; set; }


    }
}
