using SceneMgr;
using System;
using System.Collections.Generic;

namespace ObleRo
{
    // SceneMgr.Scene: the global namespace Scene (022) would hide it.
    using Scene = SceneMgr.Scene;
    /// <summary>
    /// 文件打开信息类
    /// </summary>
    class OpenFileInfo
    {
        /// <summary>
        /// 文件路径(包括压缩文件路径)
        /// </summary>
        public String FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                filePath = value;
            }
        }
        /// <summary>
        /// 文件打开的任务状态 true-成功 false-失败
        /// </summary>
        public Boolean TaskState
        {
            get
            {
                return taskState;
            }
            set
            {
                taskState = value;
            }
        }
        /// <summary>
        /// 文件加载的场景列表
        /// </summary>
        public List<Scene> LoadScenes
        {
            // No setter: callers fill the returned list in place, and the list is never replaced.
            get
            {
                return listLoadScenes;
            }
        }

        private String filePath = String.Empty;

        /// <summary>
        /// Starts true, so an info reports success until a failure sets it false.
        /// </summary>
        private Boolean taskState = true;

        private List<Scene> listLoadScenes = new List<Scene>();
    }
}
