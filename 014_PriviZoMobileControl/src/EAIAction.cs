namespace PriviZo.MobileControl
{
    /// <summary>
    /// The "telecontrol" of an ETpye.AIAction message from the phone.
    /// </summary>
    public enum EAIAction
    {
        Greet = 0,
        /// <summary>
        /// One of the AI's other animations.
        /// </summary>
        Random = 1,
        /// <summary>
        /// Big to small and back.
        /// </summary>
        ConverScale = 2,
        SmallAction = 3,
        CloseApp = 4,
        /// <summary>
        /// Minimise the PC's window, or restore it when minimised.
        /// </summary>
        WindowMini = 5,
    }
}
