// Stands in for Unity's UnityEngine.AndroidJavaClass: a Java class reached through JNI. Only com.unity3d.player.UnityPlayer,
// whose currentActivity is the host activity's stand-in (UnityPlayerActivity); any other class throws, see AndroidJavaObject.
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className == UnityPlayerActivity.PlayerClass ? typeof(UnityPlayerActivity) : null)
        {
        }
    }
}
