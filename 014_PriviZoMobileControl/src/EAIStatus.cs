namespace PriviZo.MobileControl
{
    /// <summary>
    /// The "status" of an ETpye.AI message from the phone: the same key and values as EHideState in the PC's
    /// answer, plus a request for that answer.
    /// </summary>
    public enum EAIStatus
    {
        Hide = 0,
        Show = 1,
        GetInfo = 2,
    }
}
