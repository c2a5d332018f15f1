using UnityEngine;

namespace PriviZo.MediaComponent
{
    /// <summary>
    /// Values are set explicitly so they keep their meaning if stored as integers; reordering would
    /// remap saved settings.
    /// </summary>
    public enum PLAYING_MODE
    {
        WHOLE_SCREEN = 0,   // 全屏类型
        IN_GAME     // 游戏内播放类型
    }

    public enum MEDIA_MODE
    {
        STOP_FIRSTFRAME = 0,    // 播放时第一帧处于暂停状态
        PLAY_WITHOUTAUDIO,      // 播放时第一帧音频关闭，视频静止
        STOP_ENDFRAME,          // 播放完后最后一帧处于暂停
        PLAY_ALL,               // video and sound
        ONLY_AUDIO,             // sound only, the picture blurred
    }

    public enum PlayerState
    {
        /// <summary>
        /// Numeric values are explicit so a stored or cast integer maps to the same state.
        /// </summary>
        psPlaying = 0,      //正在播放
        psPause = 1,        //暂停
        psEnd = 2,         //播放结束
    }

    /// <summary>
    /// Each value is pinned to a number; keep them fixed when adding settings so stored integers
    /// still match.
    /// </summary>
    public enum PLAYING_SETTING
    {
        CLICK_TO_PLAY = 0,          // 点击才播放
        AUTO_PLAY = 1,              // 自动播放      
        CLICK_TO_END = 2,           // 手工暂停
        END_STOP = 3                // 播放完暂停
    }

    public enum Window_MODE
    {
        NONE = 0,
        FULLSCREEN = 1,
        WINDOW = 2,
    }

    public enum VideoStyleType
    {
        NoneStyle = 0,          //没有任何特效
        Entity = 1,             //实体
        Concept = 2,            //概念
        // The editor's: a style whose tile plays its gif frames, and the two groups its video bar fills its first page from.
        STATIC_GIF = 3,
        defaultCommonStyle = 4,
        defaultWithTextStyle = 5,
    }


    public enum PPT_MODE
    {
        PLAY_MODE = 0,// 播放状态
        EDIT_MODE     // 编辑状态
    };

    public interface IItemVideoData
    {
        PLAYING_SETTING StartSetting { get; set; }
        MEDIA_MODE MediaMode { get; set; }
        /// <summary>
        /// Held as int rather than Window_MODE, so any integer is accepted; 0, 1 and 2 match NONE,
        /// FULLSCREEN and WINDOW.
        /// </summary>
        int FullScreenMode { get; set; }

        bool BLoop { get; set; }
        bool IsSwitchEffect { get; set; }
        bool BCtrlsHide { get; set; }
        bool BRewindAfterEnding { get; set; }
        float Volumn { get; set; }

        //控制尺寸
        float Width { get; set; }
        float Height { get; set; }

        //特效
        int VideoStyleID { get; set; }  //videoStyleID

        Vector3 LocalPosition { get; set; }

        Vector3 LocalRotation { get; set; }

        Vector3 LocalScale { get; set; }
    }
}
