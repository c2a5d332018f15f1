namespace VoiceComponent
{
    /// <summary>
    /// The speech tool's settings handed over at its start (the tool's defaults).
    /// </summary>
    public class VoiceSetting
    {
    }
}
