namespace HDAvatarEditer
{
    /// <summary>
    /// The role part a downloaded resource belongs to.
    /// </summary>
    public struct LoadPartData
    {
        public LoadPartInfo part;
    }

    /// <summary>
    /// A role part (its type, e.g. "Cloth", and its part name as Data keys it) and the resource
    /// loaded for it.
    /// </summary>
    public struct LoadPartInfo
    {
        public string PartName;
        public string PartType;
        public ResId resid;
    }
}
