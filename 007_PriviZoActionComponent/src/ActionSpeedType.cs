namespace PriviZo.ActionComponent
{
    /// <summary>
    /// How fast an action plays, slowest first.
    /// </summary>
    public enum ActionSpeedType
    {
        VeryVerySlow,
        VerySlow,
        LittleSlow,
        Slow,
        Normal,
        Fast,
        VeryFast,
        Auto, // none chosen yet (as ActionStartType.Auto)
        SlowDown,
        Speed,
    }
}
