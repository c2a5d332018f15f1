namespace BasicOperation
{
    /// <summary>
    /// Names of the messages the scale controllers send and hear through MessageHelper.
    /// </summary>
    public static class MessageName
    {
        public const string MSG_ON_UNDO = "MSG_ON_UNDO";
        public const string MSG_ON_REDO = "MSG_ON_REDO";
        public const string MSG_END_TRANSFORM = "MSG_END_TRANSFORM";
    }
}
