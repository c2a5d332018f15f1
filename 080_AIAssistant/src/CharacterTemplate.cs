/// <summary>
/// Character record that keeps its collider and transform settings as strings and its plugin type
/// as a plain int.
/// </summary>
public struct CharacterTemplate
{
    public int ID;

    public string Name;
    public string MultiLan;

    public string Url;
    public int Sex;
    public bool LoadFromAB;

    public int VoiceID;
    public int characterPluginType;
    public string AnimatorName;
    public string ColiderCenter;
    public string ColiderSize;
    public string InitialTransform;
}
