namespace CommonUtility
{
    /// <summary>
    /// What a resource of the library is loaded as; a type that the resource loader (GarreLor) loads has the value of
    /// its loader type there.
    /// </summary>
    public enum LoaderResType
    {
        AssetBundle = GarreLor.LoaderResType.Assetbundle,
        Material = GarreLor.LoaderResType.SkinMateria,
        Texture2D = GarreLor.LoaderResType.Texture2D,
        XMLAsset = GarreLor.LoaderResType.Text
    }
}
