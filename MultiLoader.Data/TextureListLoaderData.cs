using System.Collections.Generic;
using UnityEngine;

namespace MultiLoader.Data
{
    /// <summary>
    /// Outcome of loading a list of textures at one level of detail.
    /// </summary>
    public class TextureListLoaderData
    {
        public GarreLor.LODValue lod;
        public bool bError;
        public bool bLoadFinish;
        public string errorMsg = string.Empty;
        public List<Texture2D> loadObjects = new List<Texture2D>();
    }
}
