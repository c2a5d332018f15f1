namespace PriviZo.MobileControl
{
    /// <summary>
    /// The "ai" of the PC's ETpye.AI message: whether the page's AI presenter is loaded.
    /// </summary>
    public enum EAIExist
    {
        NotExisting = 0,
        Existing = 1,
    }
}
