/*
 * Holds the numeric codes of the package protocol and two static checks. FIRST_ORDER gives the
 * first header integer of a package, and the other enums give the second or third one within a
 * family. TcpModule switches on these values, and UniTcpPackage writes them as 4-byte integers.
 * CheckNewVersion inspects a package's first four bytes, and IsPortInUse queries the machine's TCP
 * listeners.
 */
using System.Net;
using System.Net.NetworkInformation;

namespace PriviZo.TcpModule
{
    public class SocketHelper
    {
        /// <summary>
        /// The values are wire codes with gaps (6 is not defined), and each one must match what the
        /// other side sends. TcpModule handles ACTION_USER, ACTION_CONTROL and
        /// ACTION_TRANSFER_FILE_CONTINU_V2 and ignores the rest.
        /// </summary>
        public enum FIRST_ORDER
        {
            ACTION_USER = 1,  // 用户行为
            ACTION_CONTROL = 2,  // 控制消息  
            ACTION_PUSH_DATA = 3,  // 主动推送数据  
            ACTION_SYNC_DATA = 4, // 主动同数据  
            ACTION_TRANSFER_FILE = 5, // 传输文件  
            ACTION_PROTOCOL = 7,  //协议字段(发送,反馈
            ACTION_TRANSFER_FILE_CONTINU = 8,// 断点续传  
            ACTION_TRANSFER_FILE_CONTINU_V2 = 9, // 断点续传V2 
            MOBILE_HEARTBEAT = 10, // 心跳包
            
        };

        // 动作: 控制消息
        public enum ACTION_CONTROL
        {
            /// <summary>
            /// These are second-order codes under ACTION_CONTROL, and TcpModule reacts to 1 and 28
            /// of them.
            /// </summary>
            CONTROL_M2P_PPT = 1,  // PPT控制
            CONTROL_M2P_LASER = 2,  // 激光笔  (已经废弃)
            CONTROL_M2P_BRUSH = 3,  // 画笔
            CONTROL_M2P_3D = 4,  // 3D
            CONTROL_M2P_IMAGE = 5,  // 图片
            CONTROL_M2P_MOUSE_TOUCH = 26, // 鼠标触控
            CONTROL_M2P_AI_ASSISTANT = 28,  // AI课堂
        };

        // 动作: 传递文件
        public enum ACTION_TRANSFER_FILE
        {
            /// <summary>
            /// Third-order codes for the older file-transfer family; TcpModule does not dispatch on
            /// this family.
            /// </summary>
            TRANSFER_FILE_START = 1,   // 传输文件开始  
            TRANSFER_FILE_END = 2,   // 传输文件结束  
            TRANSFER_FILE_DATA = 3,   // 传输文件数据  
            TRANSFER_FILE_CANCEL = 4,   // 传输文件取消
            TRANSFER_FILE_CHECK_EXISTS = 5,   // 检查文件存在  
            TRANSFER_FILE_CHECK_RESULT = 6,   // 检查文件返回结果  
            TRANSFER_FILE_ALL_FINISH = 7,   // 传输一组文件完成

            GET_UPLOAD_FILE = 9,  // 实物展台获取上传文件数据
            GET_UPLOAD_FILE_RESULT = 10,  // 实物展台获取上传文件数据返回结果     
        };

        /// <summary>
        /// TcpModule handles these third-order codes of the resumable transfer. Code 5 creates a
        /// package and is answered with 6. Codes 1 and 3 write data, and 3 is answered with 8. Code
        /// 2 finishes the file and is answered with 9, and 4 drops the package.
        /// </summary>
        public enum ACTION_TRANSFER_FILE_CONTINU_V2
        {
            TFC_TRANSFER_FILE_START = 1,                // 传输一个文件的开始   
            TFC_TRANSFER_FILE_END = 2,                  // 传输一个文件的结束   
            TFC_TRANSFER_FILE_DATA = 3,                 // 传输一个文件数据   
            TFC_TRANSFER_FILE_CANCEL = 4,               // 传输一个文件取消   
            TFC_TRANSFER_FILE_CHECK_EXISTS = 5,         // 检查文件请求   
            TFC_TRANSFER_FILE_CHECK_RESULT = 6,         // 检查文件返回结果   
            TFC_TRANSFER_FILE_INTERRUPT = 7,            // 文件断开   
            TFC_TRANSFER_FILE_DATA_RESPONSE = 8,        // 文件数据反馈   
            TFC_TRANSFER_FILE_END_RESPONSE = 9,         // 文件结束反馈   
        };

        // 动作: 主动推送数据
        // 客户端操作行为主动状态
        public enum MOBILE_OPERATION
        {
            /// <summary>
            /// These are second-order codes under ACTION_PUSH_DATA, and they reuse the
            /// ACTION_CONTROL values where the two overlap (1, 3, 4, 5, 26).
            /// </summary>
            CONTROL_M2P_PPT = 1,          // PPT控制
            CONTROL_M2P_BRUSH = 3,  // 画笔
            /// <summary>
            /// SendPPTBeginPlayMode sends this code with third order 0.
            /// </summary>
            CONTROL_M2P_3D = 4,  // 3D控制
            CONTROL_M2P_IMAGE = 5,  // 图片
            CONTROL_M2P_WHITE_BOARD = 6,  // 白板
            CONTROL_P2M_MOBILE = 7,   // 发给手机
            CONTROL_P2M_RESPONSE = 8,   // 手机反馈 
            CONTROL_M2P_MAGNIFIER = 9,  // 放大镜  (已经废弃)
            CONTROL_M2P_SPOTLIGHT = 10,  // 聚光灯  (已经废弃)
            CONTROL_M2P_SUBJECTTOOLS = 11,  // 学科工具
            CONTROL_M2P_INTERACTCLASS = 12,  // 互动课堂 
            CONTROL_M2P_IMAGE_MODIFY = 13,  // 修改图片
            CONTROL_M2P_IMAGE_BRUSH = 14,  // 图片笔(已经废弃)
            CONTROL_M2P_LASER_V2 = 15,  //激光笔V2
            CONTROL_M2P_RECORD_CLASS = 16,//录制课程
            CONTROL_M2P_MOBILE_SCREEN = 18,  //移动端投屏
            CONTROL_M2P_SLIDE_OPER = 19,  //幻灯片控制
            CONTROL_M2P_VIDEO_OPER = 22,  // 视频控制
            CONTROL_M2P_MAGNIFIER_V2 = 24,  // 放大镜2
            CONTROL_M2P_MOUSE_TOUCH = 26,  // 鼠标触控
            CONTROL_M2P_STATISTICS = 27,  // 数据统计上报
        };
        // AI课堂操作
        public enum CONTROL_M2P_AI_ASSISTANT
        {
            /// <summary>
            /// These are third-order codes for ACTION_CONTROL second order 28, and TcpModule
            /// forwards the JSON of code 4 to its message listeners.
            /// </summary>
            M2P_AI_NONE = 0x00,             // 取消AI课堂设置
            M2P_AI_OPEN = 0x01,             // 开启AI课堂
            M2P_AI_CLOSE = 0x02,            // 关闭AI课堂
            M2P_DOWNLOAD_3D_RESOURCE = 3,   // 下载3D资源
            M2P_JSON_PROTOCOL_PARAM = 4,    // 其他参数
            M2P_OPEN_SPEECH = 5,            // 开启语音拉流 
            M2P_CLOSE_SPEECH = 6,          // 关掉语音拉流
        };

        // 图片操作
        public enum CONTROL_M2P_IMAGE
        {
            /// <summary>
            /// Values 2 to 4 are not defined.
            /// </summary>
            IMGCTL_OPEN = 1,            // 打开图片
            IMGCTL_CLOSE = 5,           // 关闭图片
            IMGCTL_BATCH_START = 6,     // 批量开始
            IMGCTL_BATCH_FINISH = 7,    // 批量完成
            IMGCTL_BATCH_CANCEL = 8,    // 批量取消
            IMGCTL_INSERT_ENABLE = 9,   // 允许插入
        };

        // 动作: 主动推送数据
        // 课件控制状态
        public enum CONTROL_M2P_PPT
        {
            /// <summary>
            /// Values 6, 9, 10 and 15 to 18 are not defined.
            /// </summary>
            PPTCTL_PLAY = 1,  // 开始播放
            PPTCTL_STOP = 2,  // 强制退出播放模式
            PPTCTL_PREV = 3,  // 上一张
            PPTCTL_NEXT = 4,  // 下一张
            PPTCTL_GOTO = 5,  // 上到指定页
            PPTCTL_BLACK_BACKGROUND = 7,  // 显示黑屏
            PPTCTL_CANCEL_BLACK_BACKGROUND = 8,  // 取消黑屏
            PPTCTL_HANDLCLAP = 11,  // 鼓掌
            PPTCTL_CAIDAI = 12,  // 彩带
            PPTCTL_CONFETTI = 13,  // 雪花
            PPTCTL_CALC = 14,   // 计算器
            PPTCTL_CANCEL_CALC = 19,   // 取消计算器
            PPTCTL_PLAY_VIDEO = 20,   // 播放视频
            PPTCTL_PAUSE_VIDEO = 21,   // 暂停播放视频
        };

        // 动作: 主动推送数据
        // 学科工具操作
        public enum CONTROL_M2P_SUBJECTTOOLS
        {
            SUBJECTTOOL_CTRL_OPEN = 1,  // 打开
            SUBJECTTOOL_CTRL_CLOSE = 2,  // 关闭
            SUBJECTTOOL_CTRL_AI = 3,  // AI 人声分离
        };

        // 鼠标触控操作
        public enum MOUSE_TOUCH_TYPE
        {
            /// <summary>
            /// Values run from 0 to 11 without gaps, written in hex like CONTROL_M2P_AI_ASSISTANT.
            /// </summary>
            MOUSE_TOUCH_NONE = 0x00,        // 空操作
            MOUSE_TOUCH_OPEN = 0x01,        // 开启鼠标触控
            MOUSE_TOUCH_CLOSE = 0x02,       // 关闭鼠标触控
            MOUSE_TOUCH_MOVE = 0x03,        // 鼠标移动
            MOUSE_TOUCH_DRAY = 0x04,        // 鼠标拖拽
            MOUSE_TOUCH_LEFT_DOWN = 0x05,   // 按下鼠标左键
            MOUSE_TOUCH_LEFT_UP = 0x06,     // 抬起鼠标左键
            MOUSE_TOUCH_LEFT_SINGLE_CLICK = 0x07, // 单击鼠标左键
            MOUSE_TOUCH_RIGHT_SINGLE_CLICK = 0x08,// 单击鼠标右键
            MOUSE_TOUCH_LEFT_DOUBLE_CLICK = 0x09, // 双击鼠标左键
            MOUSE_TOUCH_WHEEL_UP = 0x0A,          // 鼠标滚轮上滚
            MOUSE_TOUCH_WHEEL_DOWN = 0x0B,        // 鼠标滚轮下滚
        };

        // 动作: 用户行为
        // 用户登录行为
        public enum ACTION_USER
        {
            /// <summary>
            /// For this login code under ACTION_USER, TcpModule sends a reply with the same first
            /// and second order.
            /// </summary>
            USER_LOGON = 1,  // 用户登录  
            NDUSER_LOGON_INFO = 11,  // 广播PPT版本信息
        };

        /// <summary>
        /// Returns true only when data has at least 4 bytes and its first three bytes are zero. A
        /// null or shorter array gives false.
        /// </summary>
        public static bool CheckNewVersion( byte[] data  )
        {
            bool isNewVersion = false;

            if( ( data == null ) || ( data != null && data.Length < 4 ) )
            {
                return isNewVersion;
            }

            // Together the two tests cover every value of data[3], since a byte is never negative,
            // so only bytes 0 to 2 decide the result. Example: 00 00 00 05 gives true, while 05 00
            // 00 00 gives false.
            if( data[ 0 ] == 0 && data[ 1 ] == 0 && data[ 2 ] == 0 && data[ 3 ] == 0 )
            {
                isNewVersion = true;
            }

            if( data[ 0 ] == 0 && data[ 1 ] == 0 && data[ 2 ] == 0 && data[ 3 ] > 0 )
            {
                isNewVersion = true;
            }

            return isNewVersion;
        }

        /// <summary>
        /// Compares only the port numbers of listening TCP sockets on this machine, whatever
        /// address they are bound to. Outgoing connections and UDP are not checked.
        /// </summary>
        public static bool IsPortInUse( int port )
        {
            bool isInUse = false;
            
            // The listener list is a snapshot at call time, so a port can become used right after
            // this returns.
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] ipEndPoints = ipGlobalProperties.GetActiveTcpListeners();
            foreach( IPEndPoint endPoint in ipEndPoints )
            {
               if( endPoint.Port == port )
               {
                    isInUse = true;
                    // Stops at the first match, since one is enough to return true.
                    break;
               }
            }

            return isInUse;
        }
    }
}
