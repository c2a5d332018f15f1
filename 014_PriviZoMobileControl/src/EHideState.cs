namespace PriviZo.MobileControl
{
    /// <summary>
    /// The "status" of the PC's ETpye.AI message: whether the AI is shown (the values of EAIStatus).
    /// </summary>
    public enum EHideState
    {
        Hide = 0,
        Show = 1,
    }
}
