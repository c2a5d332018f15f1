/// <summary>
/// Row of the animation type table, one entry per ID.
/// </summary>
public struct AnimationTypeTemplate
{
    public int ID;

    /// <summary>
    /// 姿势类型
    /// </summary>
    public string Name;
}
