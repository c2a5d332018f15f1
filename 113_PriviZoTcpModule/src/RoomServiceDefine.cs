namespace PriviZo.TcpModule
{
    /// <summary>
    /// Header of an outgoing message: controller id, command and length of the data.
    /// </summary>
    public partial class SendDataHeaderInfo
    {
        public string _controller_uuid;
        public RoomServerCommand Cmd;
        public int DataLength;
    }

    /// <summary>
    /// 通讯命令定义
    /// </summary>
    public enum RoomServerCommand
    {
        //控制端注册 (外网发送给手机端)
        CREG = 0,
        //控制端注册的回传(手机端发送给外网)
        CREGRES = 1,
        //控制端注销(外网发送给手机端)
        CUNREG = 2,
        //控制端注销的回传(手机端发送给外网)
        CUNREGRES = 3,
        //播放端注册
        PREG = 4,
        //播放端注册回传
        PREGRES = 5,
        //播放端注销
        PUNREG = 6,
        //播放端注销回传
        PUNREGRES = 7,
        //控制端发送文件流	
        CTSF = 8,
        //控制器端命令转换Base64
        CTBC = 9,
        //控制器端发送文件流 回传
        CTSFACK = 10,
        //外网发送播放端文件流(外网发送控制端)
        PTSF = 11,
        //局域网搜索放大镜
        PTBC = 12,
        //播放端发送文件流的回传
        PTSFACK = 13,
        //同步播放端状态
        CST = 14,
        //播放端状态
        PST = 15,
        //服务自己发送心跳包（服务发送手机）
        HRT = 16,
        // 心跳包应答，手机控制端发送给服务器
        HRT_ACK = 17,
    }
}
