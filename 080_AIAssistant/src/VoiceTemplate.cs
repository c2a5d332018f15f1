/// <summary>
/// Voice table row; CharacterTemplate.VoiceID becomes CharacterDataEx.VoiceType.
/// </summary>
public struct VoiceTemplate
{
    /// <summary>
    /// 语音ID
    /// </summary>
    public int ID;
    /// <summary>
    /// 音色ID
    /// </summary>
    public int VoiceType;
    /// <summary>
    /// 描述
    /// </summary>
    public string Describe;
}
