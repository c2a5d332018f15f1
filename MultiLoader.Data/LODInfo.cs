namespace MultiLoader.Data
{
    /// <summary>
    /// The packing settings of one level of detail of a scene package.
    /// </summary>
    public class LODInfo
    {
        public LODInfo Clone()
        {
            return (LODInfo)MemberwiseClone();
        }
    }
}
