/*
 * Enumerations for a dynamic number's animation kind, how playback is started, what happens when
 * playback finishes, and the current animation state.
 */
namespace PriviZo.DynamicNumber
{
    public enum DynamicNumberType
    {
        Unknow = 0,
        //倒数
        CountDown_IMAX = 1,
        /// <summary>
        /// Unnumbered members continue from the previous value, so CountDown_Shock is 2 and
        /// CountDown_Clock is 3, which keeps the values contiguous up to Growth_Normal at 4.
        /// </summary>
        CountDown_Shock,
        CountDown_Clock,

        //增长
        Growth_Normal = 4,
        Growth_Clock,

        //实时位置
        Dislocation_Normal = 6,
    }

    public enum DynamicNumberPlayType
    {
        Unknow,
        ClickPlay,
        AutoPlay,
    }

    public enum DynamicNumberPlayOver
    {
        JumpToNextPage = 0,
        Hide = 1,
        StopEnd = 2,
        ReturnStart = 3,
    }

    public enum AnimationState
    {
        Stop = 0,
        Play,
        Pause,
    }
}
