namespace PriviZo.ActionComponent
{
    /// <summary>
    /// Where bent text stays fixed while it opens or swings; None bends it as a whole.
    /// </summary>
    public enum BlendAnchor
    {
        None,
        Center,
        Top,
        Bottom,
    }
}
