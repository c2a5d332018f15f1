/// <summary>
/// Row tying a CID to a pose type and pose resource.
/// </summary>
public struct CharacterAnimationTemplate
{
    public int ID;
    public string CID;

    /// <summary>
    /// 姿势类型
    /// </summary>
    public string AnimType;

    /// <summary>
    /// 姿势资源
    /// </summary>
    public string ARID;
}
