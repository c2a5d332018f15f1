/*
 * Plain data holders for a file copy job: CopyFileParam carries the job's overwrite option,
 * status, error text and progress, and collects one CopyFileResult per copied resource, each
 * pairing the source model with its destination path and MD5 string.
 */
using System.Collections.Generic;

namespace GarreLor
{
    /// <summary>
    /// 拷贝结果
    /// </summary>
    class CopyFileResult
    {
        public BasicModel _SourceRes;  //原资源
        public string _DestResPath;    //目标资源路径
        public string _M5DCode;        //MD5码
        public string _GUID;           //客户端生成的任务GUID，用IndexDB的key（内存使用）

        /// <summary>
        /// _GUID is not set here and stays null until it is assigned.
        /// </summary>
        public CopyFileResult(BasicModel srcRes, string destRes, string md5)
        {
            _SourceRes = srcRes;
            _DestResPath = destRes;
            _M5DCode = md5;
        }
    }

    /// <summary>
    /// 拷贝参数
    /// </summary>
    class CopyFileParam
    {
        public string _taskID;     //完成拷贝后的任务ID
        public bool _bCover;       //拷贝的时候如果有同名文件，是否覆盖本地已经存在文件
        public List<CopyFileResult> _listResult = new List<CopyFileResult>(); //拷贝结果
        public CopyStatus _status; //拷贝任务状态
        public string _errMsg = "";  //错误消息
        public float _progress;   //进度

    }
}
