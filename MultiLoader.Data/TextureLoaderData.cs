using UnityEngine;

namespace MultiLoader.Data
{
    /// <summary>
    /// Outcome of loading one texture at one level of detail.
    /// </summary>
    public class TextureLoaderData
    {
        public GarreLor.LODValue lod;
        public bool bError;
        public bool bLoadFinish;
        public string errorMsg = string.Empty;
        public Texture2D loadObject;
    }
}
