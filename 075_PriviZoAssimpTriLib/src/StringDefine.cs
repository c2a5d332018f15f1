namespace PriviZo.AssimpTriLib
{
    /// <summary>
    /// Names of the default assets in assimp.ab, used both as the asset name inside the bundle and as the pool key.
    /// </summary>
    class StringDefine
    {
        public const string StandardMaterial = "StandardMaterial";
        public const string StandardSpecularMaterial = "StandardSpecularMaterial";
        public const string StandardBaseAlphaMaterial = "StandardBaseAlphaMaterial";
        public const string StandardSpecularAlphaMaterial = "StandardSpecularAlphaMaterial";
        public const string StandardBaseCutoutMaterial = "StandardBaseCutoutMaterial";
        public const string StandardSpecularCutoutMaterial = "StandardSpecularCutoutMaterial";
        public const string NotFoundTexture = "NotFoundTexture";
        public const string NormalBase = "NormalBase";
    }
}
