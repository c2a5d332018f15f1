// Stands in for Unity's UnityEngine.EventSystems.BaseInput: the input module's view of UnityEngine.Input.
namespace UnityEngine.EventSystems
{
    public class BaseInput : UIBehaviour
    {
        public virtual int touchCount
        {
            get { return Input.touchCount; }
        }

        public virtual Touch GetTouch(int index)
        {
            return Input.GetTouch(index);
        }
    }
}
