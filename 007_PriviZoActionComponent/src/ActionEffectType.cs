namespace PriviZo.ActionComponent
{
    /// <summary>
    /// What an action changes on its target; callers pass the kinds they handle themselves as ignore types.
    /// </summary>
    public enum ActionEffectType
    {
        None,
        Position,
        Rotation,
        Scale,
        Fade,
        Visibility,
        Vertex,
    }
}
