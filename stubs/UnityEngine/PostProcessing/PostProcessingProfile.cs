// Stands in for the post-processing stack's UnityEngine.PostProcessing.PostProcessingProfile: the effects a camera applies (none are drawn).
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject
    {
        public AmbientOcclusionModel ambientOcclusion = new AmbientOcclusionModel();
    }
}
