namespace ResTransfer
{
    /// <summary>LOD等级</summary>
    public enum ResLod
    {
        /// <summary>不分等级</summary>
        NONE = -1,

        /// <summary>精模</summary>
        LOD0,

        /// <summary>2k</summary>
        LOD1,

        /// <summary>1k</summary>
        LOD2,

        /// <summary>512p</summary>
        LOD3,

        /// <summary>256p</summary>
        LOD4,

        /// <summary>mini</summary>
        LOD5,

        /// <summary>4k</summary>
        LOD6,
    }
}
