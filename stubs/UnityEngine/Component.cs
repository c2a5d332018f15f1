// Stands in for Unity's UnityEngine.Component: a part of a GameObject; lookups and messages go through its GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return (object)gameObject == null ? null : gameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        internal override string GetName()
        {
            return (object)gameObject == null ? base.GetName() : gameObject.name;
        }

        internal override void SetName(string value)
        {
            if ((object)gameObject == null)
            {
                base.SetName(value);
            }
            else
            {
                gameObject.name = value;
            }
        }

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public Component GetComponentInChildren(Type t)
        {
            return gameObject.GetComponentInChildren(t);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName)
        {
            gameObject.SendMessage(methodName);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            gameObject.SendMessageUpwards(methodName, options);
        }

        /// <summary>Destroy of one component: OnDisable and OnDestroy, then it leaves its GameObject. A Transform cannot be destroyed alone.</summary>
        internal override void DestroyNow()
        {
            if (this is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            MonoBehaviour mb = this as MonoBehaviour;
            if ((object)mb != null)
            {
                mb.Deactivate();
            }
            DisposeComponent();
            if ((object)gameObject != null)
            {
                gameObject.components.Remove(this);
            }
        }

        /// <summary>The last step of destruction: OnDestroy where Awake ran, then marked destroyed.</summary>
        internal virtual void DisposeComponent()
        {
            destroyed = true;
        }
    }
}
