namespace HDAvatarEditer
{
    /// <summary>
    /// Which of a role's resources a load takes: CS_Full, all of them.
    /// </summary>
    public enum ECharacterStyle
    {
        CS_Full
    }
}
