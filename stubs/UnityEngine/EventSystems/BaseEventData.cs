// Stands in for Unity's UnityEngine.EventSystems.BaseEventData: the data sent with an event, tied to the EventSystem that sends it.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }

        /// <summary>Set by a handler that has dealt with the event (a focused InputField takes Enter and Escape itself).</summary>
        internal bool used { get; set; }

        public GameObject selectedObject
        {
            get { return m_EventSystem == null ? null : m_EventSystem.currentSelectedGameObject; }
            set
            {
                if (m_EventSystem != null)
                {
                    m_EventSystem.SetSelectedGameObject(value, this);
                }
            }
        }
    }
}
