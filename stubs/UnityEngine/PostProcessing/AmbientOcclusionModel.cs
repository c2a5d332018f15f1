// Stands in for the post-processing stack's UnityEngine.PostProcessing.AmbientOcclusionModel: the ambient occlusion effect's settings.
namespace UnityEngine.PostProcessing
{
    public class AmbientOcclusionModel : PostProcessingModel
    {
    }
}
