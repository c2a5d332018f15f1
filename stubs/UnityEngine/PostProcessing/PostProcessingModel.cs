// Stands in for the post-processing stack's UnityEngine.PostProcessing.PostProcessingModel: one effect's settings, on or off.
namespace UnityEngine.PostProcessing
{
    public abstract class PostProcessingModel
    {
        public bool enabled { get; set; }
    }
}
