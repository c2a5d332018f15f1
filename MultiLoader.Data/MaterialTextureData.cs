using System.Collections.Generic;

namespace MultiLoader.Data
{
    /// <summary>
    /// The packed textures of one material: texture property name (e.g. "_MainTex") -> where the texture is packed.
    /// </summary>
    public class MaterialTextureData
    {
        public string MaterialName { get; set; }
        public Dictionary<string, PackTextureInfo> TexDic { get; set; }

        public MaterialTextureData()
        {
            TexDic = new Dictionary<string, PackTextureInfo>();
        }
    }
}
