namespace FrameworkCore.VLSerialize
{
    /// <summary>
    /// Loader of template heads (VLPrefabHead): the JSON form of their public fields.
    /// </summary>
    public class VLSerializedLoader_VLPrefab : VLSerializedLoaderBase
    {
    }
}
