// Stands in for Unity's UnityEngine.AndroidJavaClass: a Java class reached through JNI (throws off Android, see AndroidJavaObject).
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
