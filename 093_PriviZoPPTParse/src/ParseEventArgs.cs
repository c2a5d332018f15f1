using System;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// 解析开始的事建参数，包含filename,filepath
    /// </summary>
    public class ParseStartEventArgs : EventArgs
    {
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }
    }

    /// <summary>
    /// 解析进度更新的事件参数，包含当前解析文件的路径，解析进度，以及进度描述信息
    /// </summary>
    public class ParseProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 进度描述信息
        /// </summary>
        public string ProgressDesc { get; set; }

        /// <summary>
        /// 进度
        /// </summary>
        private float progress;
        /// <summary>
        /// 进度
        /// </summary>
        public float Progress { get => progress; set => progress = value; }

    }

    /// <summary>
    /// 文件解析完成的事件参数，包含filepath,是否解析成功,解析失败的错误码 ，解析失败的描述信息
    /// </summary>
    public class ParseCompeletedEventArgs : EventArgs
    {
        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 完成解析结果，true 成功 false 失败
        /// </summary>
        public bool Result { get; set; }
        /// <summary>
        /// 失败结果描述
        /// </summary>
        public string ResultDesc { get; set; }
        /// <summary>
        /// 解析失败原因（错误代码）
        /// </summary>
        public int ErrorCode { get; set; }

    }

}
