/*
 * Result passed to load delegates: raw bytes, error text and source path, with Get and GetScene as
 * overridable accessors.
 */
using UnityEngine;

namespace GarreLor
{
    public class ResLoaderData
    {
        public byte[] data;

        public string errorMsg = "";

        public string filePath = string.Empty;

        public virtual object Get()
        {
            return data;
        }

        public virtual UnityEngine.SceneManagement.Scene GetScene()
        {
            return new UnityEngine.SceneManagement.Scene();
        }
    }
}
