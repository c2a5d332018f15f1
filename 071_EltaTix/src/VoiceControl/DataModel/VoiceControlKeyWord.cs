/*
 * Holds fixed Chinese phrases as const strings, grouped by region into slide player, media player,
 * effect player and sound player commands. Because they are const, their values are copied into
 * calling code at compile time, so changing a phrase requires rebuilding every assembly that uses
 * it.
 */
namespace EltaTix.VoiceControl.DataModel
{
    public static class VoiceControlKeyWord
    {
        #region PPtplayer

        public const string PageDown = "下翻一页";

        public const string PageUp = "上翻一页";

        public const string PageJump = "跳转到指定页";

        public const string BeginPlay="开始放映";

        public const string EndPlay="结束放映";
        #endregion

        #region MediaPlayer

        public const string MediaPause="暂停";

        public const string MediaContinue="继续播放";

        #endregion

        #region EffectPlayer
        public const string EffectBegin = "播放开场特效";

        public const string EffectEnd = "播放谢幕特效";

        #endregion

        #region SoundPlayer

        public const string SoundLaughter = "罐头笑声";

        public const string SoundApplause = "欢呼鼓掌";

        #endregion
    }
}
