/*
 * Specializes TABLoader for Shader and reports LoaderResType.Shader as its resource type.
 */
namespace GarreLor
{
    internal class ShaderABLoader : TABLoader<UnityEngine.Shader>
    {
        public override LoaderResType GetResType()
        {
            return LoaderResType.Shader;
        }


    }
}
