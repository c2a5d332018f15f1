namespace PriviZo.ActionComponent
{
    /// <summary>
    /// How strongly an effect swings, opens or flashes.
    /// </summary>
    public enum ActionStrength
    {
        Low,
        Middle,
        High,
    }
}
