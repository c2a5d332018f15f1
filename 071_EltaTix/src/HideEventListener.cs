/*
 * A component that raises a UnityEvent whenever it is disabled, which is also what happens when
 * its GameObject is deactivated. Get attaches it on demand.
 */
using UnityEngine;
using LitJson;
using SylaTec;

namespace EltaTix
{
    public class HideEventListener : MonoBehaviour
    {
        /// <summary>
        /// FormerlySerializedAs keeps data that was saved under the old field name onHide.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("onHide")]
        [SerializeField]
        UnityEngine.Events.UnityEvent _onHide = new UnityEngine.Events.UnityEvent();

        public UnityEngine.Events.UnityEvent onHide { get { return _onHide; } set { _onHide = value; } }

        void OnDisable()
        {
            _onHide.Invoke();
        }

        public void AddListener(UnityEngine.Events.UnityAction action)
        {
            _onHide.AddListener(action);
        }

        public void RemoveListener(UnityEngine.Events.UnityAction action)
        {
            _onHide.RemoveListener(action);
        }

        /// <summary>
        /// Returns the existing listener or adds one, so each GameObject holds at most one added by
        /// this method.
        /// </summary>
        public static HideEventListener Get(GameObject go)
        {
            HideEventListener listener = go.GetComponent<HideEventListener>();
            if (listener == null) listener = go.AddComponent<HideEventListener>();
            return listener;
        }
    }
}
