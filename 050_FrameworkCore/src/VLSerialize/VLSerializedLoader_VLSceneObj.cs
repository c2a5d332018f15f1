namespace FrameworkCore.VLSerialize
{
    /// <summary>
    /// Loader of saved objects (VLGameObjectData): the JSON form of their public fields.
    /// </summary>
    public class VLSerializedLoader_VLSceneObj : VLSerializedLoaderBase
    {
    }
}
