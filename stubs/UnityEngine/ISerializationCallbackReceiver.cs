// Stands in for Unity's UnityEngine.ISerializationCallbackReceiver: lets a class prepare its fields before it is serialized and rebuild
// itself after it is read.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }
}
