namespace EltaTix.VoiceControl.DataModel
{
    /// <summary>
    /// 语音命令配置的类型,描述配置针对的是谁的控制
    /// </summary>
    public enum VoiceConfigType
    {
        /// <summary>
        /// 对幻灯片播放器配置
        /// </summary>
        PptPlayerOperation,

        /// <summary>
        /// 对媒体播放器配置
        /// </summary>
        MediaPlayerOperation,

        /// <summary>
        /// 对特效播放器配置
        /// </summary>
        EffectPlayerOperation,

        /// <summary>
        /// 对音效播放器配置
        /// </summary>
        SoundPlayerOperation,
    }
}
