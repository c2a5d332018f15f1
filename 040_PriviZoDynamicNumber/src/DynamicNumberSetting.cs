namespace PriviZo.DynamicNumber
{
    /// <summary>
    /// 动态数字配置。
    /// </summary>
    public class DynamicNumberSetting
    {
        /// <summary>
        /// 震动效果震动的幅度。
        /// </summary>
        public static float ShockMoveDistance = 1.0f;

        /// <summary>
        /// 特效灌入的Key。
        /// </summary>
        public const string EffectKey = "EffectBack";
    }
}
