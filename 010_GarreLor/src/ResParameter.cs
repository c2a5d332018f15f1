namespace GarreLor
{
    /// <summary>
    /// 加载方法的公共参数
    /// </summary>
    class ResParameter
    {
        //Logo 专用资源类
        public LogoModel logoModel;
        //数据文件专用资源类
        public DownloadModel fileModel;
        //URL 地址
        public string Url;
        //资源类型
        public ResType resType;

    }
}
