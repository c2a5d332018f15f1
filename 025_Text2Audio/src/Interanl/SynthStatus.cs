namespace Text2Audio.Interanl
{
    /// <summary>
    /// What QTTSAudioGet writes back: more audio to fetch, or the end of it (the native library's values).
    /// </summary>
    public enum SynthStatus
    {
        MSP_TTS_FLAG_STILL_HAVE_DATA = 1,
        MSP_TTS_FLAG_DATA_END = 2,
    }
}
