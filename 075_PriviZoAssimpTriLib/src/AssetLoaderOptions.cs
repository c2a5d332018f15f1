namespace PriviZo.AssimpTriLib
{
    /// <summary>
    /// Settings of one model import.
    /// </summary>
    public class AssetLoaderOptions
    {
        /// <summary>
        /// Plays the model's animations once it is loaded (an OBJ file holds none).
        /// </summary>
        public bool AutoPlayAnimations;

        /// <summary>
        /// Factor applied to every position of the model (vertices, nodes, animation keys).
        /// </summary>
        public float Scale = 1f;

        public static AssetLoaderOptions CreateInstance()
        {
            return new AssetLoaderOptions();
        }
    }
}
