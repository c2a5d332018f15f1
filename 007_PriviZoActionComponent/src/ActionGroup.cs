namespace PriviZo.ActionComponent
{
    /// <summary>
    /// 动作组id
    /// </summary>
    public class ActionGroup
    {
        //无
        public const int None = 0;

        //入场
        public const int Appear = 1;

        //强调
        public const int Emphasize = 2;

        //退场
        public const int Quit = 3;

        /// <summary>
        /// Path has no special case in the show and hide logic of ActionBase.
        /// </summary>
        public const int Path = 4;
    }
}
