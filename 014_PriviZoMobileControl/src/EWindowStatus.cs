namespace PriviZo.MobileControl
{
    /// <summary>
    /// The "windowstatus" of the PC's ETpye.WindowStatus message: the window minimised (Hide) or not.
    /// </summary>
    public enum EWindowStatus
    {
        Hide = 0,
        Show = 1,
    }
}
