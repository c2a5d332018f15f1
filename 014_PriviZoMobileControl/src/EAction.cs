namespace PriviZo.MobileControl
{
    /// <summary>
    /// The "action" of a pass-through message between the PC and the phone app (pc2mobile / mobile2pc pass
    /// through): the PC sends it, and reads it back, as the decimal string of the value.
    /// </summary>
    public enum EAction
    {
        /// <summary>
        /// The AI presenter and the videos of the page; "type" (ETpye) says which message.
        /// </summary>
        AI = 0,
    }
}
