// Stands in for the post-processing stack's UnityEngine.PostProcessing.PostProcessingBehaviour: the camera component holding a profile.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
