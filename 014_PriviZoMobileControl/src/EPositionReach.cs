namespace PriviZo.MobileControl
{
    /// <summary>
    /// The "islast" of an ETpye.AIPosition message: the last position of a drag ("1", as the PC sends it).
    /// </summary>
    public enum EPositionReach
    {
        IsLast = 1,
    }
}
