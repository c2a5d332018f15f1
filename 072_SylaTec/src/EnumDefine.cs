/*
 * Shared enumerations for the SylaTec namespace: state-machine and work states, build channels,
 * languages, play modes, resource sort orders, command kinds, brush settings, transition kinds and
 * action play status. They hold no logic. A member without an explicit number takes the previous
 * value plus one, so inserting a member in the middle renumbers every member after it.
 */
namespace SylaTec
{
    public enum FSMStateEnum
    {
        None,
        Play,
        Edit,
    }

    public enum ActionEffectSelectionType
    {
        /// <summary>
        /// Point is pinned to 0 and each later member counts up by one, so Direction is 1 and
        /// OneByOne is 10.
        /// </summary>
        Point = 0,
        Direction,
        ModelDirection,
        SwingTextDirection,
        FlowDirection,
        OpenDirection,
        Strength,
        ModelStrength,
        Rotation,
        Times,
        OneByOne
    }


    public enum WorkState
    {
        /// <summary>
        /// Every value is written out, so the numbers stay the same even if the members are
        /// reordered.
        /// </summary>
        Idle = 0,
        Waiting = 1,
        Running = 2,
        Stop = 3,
        Completed = 4
    }


    public enum BuildType
    {
        /// <summary>
        /// Numbering continues from 0, so DEBUG is 1, PRODUCTION is 4 and Native ends at 19.
        /// </summary>
        DEVELOPMENT = 0,
        DEBUG,
        PRESSURE,       //压力测试版本
        PREPRODUCTION,	//预生产版本
        PRODUCTION,     //正式版本
        UCHK,		    //UC渠道	
        AWSCA,          //亚马逊
        DYEJIA,
        UCWJT,
        // The product channels the private resource search signs in for (PrivateResourcesManager).
        Pico,
        EChina,
        OverSea,
        Eacon,
        TaiYu,
        MiniSoftware,
        ND,
        ND2,
        ND3,
        // The editor's (071) recovery and native builds.
        Release3_Recovery,
        Native,
    }

    public enum LanguageType
    {
        /// <summary>
        /// None sits at -1, so SimplifiedChinese takes 0, TraditionalChinese 1 and English 2.
        /// </summary>
        None = -1,
        SimplifiedChinese,          //简体中文
        TraditionalChinese,         //繁体中文
        English,                    //英文
    }
    public enum PlayModeType
    {
        /// <summary>
        /// SIMPLEPLAYER is 0 and NORMALPLAY is 1, so the later modes continue from Auto at 2.
        /// </summary>
        SIMPLEPLAYER,        // 简单播放模式
        NORMALPLAY,          // 普通播放
        // The editor's other start modes (071), none of which this build starts in.
        Auto, Current, Guide, Preview, Student, Web, Bob, PlayForEditor, Mobile, LessonOffice,
    }


    //资源排序方式
    public enum SceneDataSortType
    {
        Comprehensive,
        Hot,
        UpdateTime
    }

    public enum CommandType
    {
        ShowToast = 0,
        ShowDlg = 1,
        Custom = 2
    }

    public enum BrushColorType
    {
        /// <summary>
        /// None is 0, the default of an unset field, so Color_000000 is 1 and Color_FFFFFF is 12.
        /// </summary>
        None = 0,
        Color_000000,
        Color_002060,
        Color_00B0F0,
        Color_235EE0,
        Color_35CC0B,
        Color_7030A0,
        Color_92D050,
        Color_C00000,
        Color_EA3744,
        Color_F6EF1B,
        Color_FFC000,
        Color_FFFFFF,
    }

    public enum BrushWidthType
    {
        /// <summary>
        /// None is 0, the default of an unset field, and Small, Normal and Big follow as 1 to 3.
        /// </summary>
        None = 0,
        Small,
        Normal,
        Big,
    }

    public enum CustomizedTransitionAnimationType
    {
        /// <summary>
        /// Each transition enum keeps None at 0, so a field left at its default reads as None.
        /// </summary>
        None = 0,
        Fade,
        AnimationRes,
    }

    public enum CustomizedTransitionResType
    {
        None = 0,
        Timeline,
        Animator,
        Video,
    }

    public enum CustomizedTransitionType
    {
        None = 0,
        PPTContent,
        DisplayTemplate,
        CameraRock,
        CustomizedTransition,
        Filter,
    }

    public enum PlayActionStatus
    {
        /// <summary>
        /// PlayWait is 0, so a fresh value starts as waiting, with Playing at 1 and PlayOver at 2.
        /// </summary>
        PlayWait = 0,
        Playing,
        PlayOver,
    }

}
