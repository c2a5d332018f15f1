using System.Collections.Generic;
using UnityEngine;

namespace AIAssistant
{
    /// <summary>
    /// 动画辅助类
    /// </summary>
    public class AnimationUtility
    {
        /// <summary>
        /// 待机
        /// </summary>
        public static string AnimType_Idle = "Idle";

        /// <summary>
        /// 说话
        /// </summary>
        public static string AnimType_Talk = "Talk";

        /// <summary>
        /// 打声招呼
        /// </summary>
        public static string AnimType_Greet = "Greet";

        /// <summary>
        /// 听
        /// </summary>
        public static string AnimType_Listen = "Listen";


        /// <summary>
        /// 思考
        /// </summary>
        public static string AnimType_Thinking = "Thinking";
        /// <summary>
        /// 表示怀疑
        /// </summary>
        public static string AnimType_Doubt = "Doubt";

        /// <summary>
        /// 入场
        /// </summary>
        public static string AnimType_Entrance = "Entrance";

        /// <summary>
        /// 退场
        /// </summary>
        public static string AnimType_Exeunt = "Exeunt";

        /// <summary>
        /// 呈现该主题
        /// </summary>
        public static string AnimType_ShowSth = "ShowSth";

        /// <summary>
        /// 收起该主题
        /// </summary>
        public static string AnimType_CloseSth = "CloseSth";

        /// <summary>
        /// 睡眠
        /// </summary>
        public static string AnimType_Sleep = "Sleep";

        /// <summary>
        /// 苏醒
        /// </summary>
        public static string AnimType_Awake = "Awake";

        /// <summary>
        /// 鼓励
        /// </summary>
        public static string AnimType_Encourage = "Encourage";

        /// <summary>
        /// 小动作
        /// </summary>
        public static string AnimType_SmallAction = "SmallAction";

        /// <summary>
        /// 其它
        /// </summary>
        public static string AnimType_Other = "Other";

        /// <summary>
        /// 跳舞
        /// </summary>
        public static string AnimType_Dance = "Dance";

        /// <summary>
        /// Speak is not in AnimTypes, so code that walks the list never sees it.
        /// </summary>
        public static string AnimType_Speak = "Speak";

        /// <summary>
        /// Static initializers run in textual order, so this list must stay below the strings it
        /// reads, or it captures nulls. The fields are mutable, but the list holds the values they
        /// had at type initialization, so reassigning a field later does not change the list. Its
        /// order is the declaration order of the sixteen types.
        /// </summary>
        public static List<string> AnimTypes = new List<string>() { 
            AnimType_Idle,
            AnimType_Talk,
            AnimType_Greet,
            AnimType_Listen,
            AnimType_Thinking,
            AnimType_Doubt,
            AnimType_Entrance,
            AnimType_Exeunt,
            AnimType_ShowSth,
            AnimType_CloseSth,
            AnimType_Sleep,
            AnimType_Awake,
            AnimType_Encourage,
            AnimType_SmallAction,
            AnimType_Other,
            AnimType_Dance
        };
    }
}
