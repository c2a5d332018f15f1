// Stands in for Unity's UnityEngine.Object: instance ids, Unity's null rule (a destroyed object equals null), Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextInstanceId;
        private static readonly List<Object> s_PendingDestroys = new List<Object>();

        private readonly int m_InstanceId = ++s_NextInstanceId;
        private string m_Name;

        /// <summary>True once the object is destroyed: it then compares equal to null.</summary>
        internal bool destroyed;

        public string name
        {
            // Unlike Unity, which throws when the name of a destroyed object is read, this stub
            // still returns the stored name.
            get { return GetName(); }
            set { SetName(value); }
        }

        public HideFlags hideFlags { get; set; }

        internal virtual string GetName()
        {
            return m_Name ?? string.Empty;
        }

        internal virtual void SetName(string value)
        {
            m_Name = value;
        }

        public int GetInstanceID()
        {
            return m_InstanceId;
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        public override bool Equals(object other)
        {
            Object otherObject = other as Object;
            if (otherObject == null && other != null && !(other is Object))
            {
                return false;
            }
            return this == otherObject;
        }

        public override string ToString()
        {
            return destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        private static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        /// <summary>Destroys the object after the current frame's updates; a GameObject takes its children.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj) && !s_PendingDestroys.Contains(obj))
            {
                s_PendingDestroys.Add(obj);
            }
        }

        /// <summary>
        /// The flag is ignored here, so assets are destroyed like any other object. Unity refuses
        /// to destroy an asset unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            DestroyImmediate(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            obj.DestroyNow();
        }

        /// <summary>Runs the object's own destruction (messages, unlinking); plain objects are only marked.</summary>
        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        /// <summary>Called by the frame loop: destroys what Destroy queued.</summary>
        internal static void ProcessDestroys()
        {
            while (s_PendingDestroys.Count > 0)
            {
                Object next = s_PendingDestroys[0];
                s_PendingDestroys.RemoveAt(0);
                DestroyImmediate(next);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (!IsNull(go))
            {
                go.transform.root.gameObject.dontDestroyOnLoad = true;
            }
        }

        public static Object Instantiate(Object original)
        {
            return Instantiate(original, null, true);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Instantiate(original, parent, false);
        }

        /// <summary>A deep copy: a GameObject (or a component's GameObject) with its children, components and their serialized fields.</summary>
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject || original is Component)
            {
                return ObjectCloner.Clone(original, parent, instantiateInWorldSpace, null, null);
            }
            Object copy = original.CloneObject();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            if (!(original is GameObject || original is Component))
            {
                return Instantiate(original);
            }
            return ObjectCloner.Clone(original, parent, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        /// <summary>The copy Instantiate makes of an object that is not a GameObject or a component (an asset): a field-by-field copy.</summary>
        internal virtual Object CloneObject()
        {
            return (Object)MemberwiseCloneWithNewId();
        }

        private object MemberwiseCloneWithNewId()
        {
            Object copy = (Object)MemberwiseClone();
            typeof(Object).GetField("m_InstanceId", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(copy, ++s_NextInstanceId);
            return copy;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        /// <summary>The active GameObjects, or the components on active GameObjects, of the type; the array's element type is that type.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in GameObject.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                result.SetValue(found[i], i);
            }
            return (Object[])result;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return (T[])FindObjectsOfType(typeof(T));
        }
    }
}
