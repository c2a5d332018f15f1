namespace FrameworkCore
{
    /// <summary>
    /// The kind of a saved component (VLComponentData.componentType holds its name). "VLTransorm" is
    /// spelt as the code and the saved files have it.
    /// </summary>
    public enum VLComponentType
    {
        None,
        VLTransorm,
        VLMonoBehaviour,
        VLComponent
    }
}
