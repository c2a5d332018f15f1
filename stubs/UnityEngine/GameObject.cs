// Stands in for Unity's UnityEngine.GameObject: components, active flags (OnEnable/OnDisable), tags and layers, Find, AddComponent, messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>The components in order; the first is the Transform (or RectTransform).</summary>
        internal readonly List<Component> components = new List<Component>();
        private string m_Name;
        private bool m_ActiveSelf = true;
        private string m_Tag = "Untagged";
        private int m_Layer;

        /// <summary>The root of a loaded prefab: its tree is out of the scene, never active, and only copied by Instantiate.</summary>
        internal bool isPrefab;

        /// <summary>Kept when a scene is unloaded (DontDestroyOnLoad on its root).</summary>
        internal bool dontDestroyOnLoad;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            m_Name = name;
            Transform t = new Transform();
            t.gameObject = this;
            components.Add(t);
            Transform.AddRoot(t);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal override string GetName()
        {
            return m_Name ?? string.Empty;
        }

        internal override void SetName(string value)
        {
            m_Name = value;
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer
        {
            get { return m_Layer; }
            set
            {
                if (value < 0 || value > 31)
                {
                    Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                    return;
                }
                m_Layer = value;
            }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any non-empty string is accepted as a tag here, unlike Unity, which throws when the
            // tag is not defined in the project's tag list; null or empty become "Untagged".
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool isStatic { get; set; }

        public bool CompareTag(string tag)
        {
            // Plain string equality with no check that the tag exists, unlike Unity, which reports
            // an error when CompareTag is given an undefined tag.
            return m_Tag == tag;
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return activeInTree && !transform.root.gameObject.isPrefab; }
        }

        /// <summary>Active up to its root: what component lookups go by, in the scene and in a prefab asset alike.</summary>
        private bool activeInTree
        {
            get
            {
                Transform t = transform;
                while (true)
                {
                    if (!t.gameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                    if (t.parentInternal == null)
                    {
                        return !destroyed;
                    }
                    t = t.parentInternal;
                }
            }
        }

        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        /// <summary>Sets activeSelf; when activeInHierarchy changes, the hierarchy's behaviours get Awake/OnEnable or OnDisable.</summary>
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            if (wasActive != activeInHierarchy)
            {
                HierarchyActiveChanged(value);
            }
        }

        /// <summary>Runs Awake/OnEnable (nowActive) or OnDisable over this object and its children that follow its state, depth first.</summary>
        internal void HierarchyActiveChanged(bool nowActive)
        {
            if (destroyed || activeInHierarchy != nowActive)
            {
                return;
            }
            foreach (Component c in components.ToArray())
            {
                if (activeInHierarchy != nowActive)
                {
                    return;
                }
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb.destroyed)
                {
                    continue;
                }
                if (nowActive)
                {
                    mb.Activate();
                }
                else
                {
                    mb.Deactivate();
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf && ReferenceEquals(child.parentInternal, transform))
                {
                    child.gameObject.HierarchyActiveChanged(nowActive);
                }
            }
        }

        /// <summary>A GameObject for a loaded prefab's root (the asset loaders build the view under it): out of the scene, its scripts never run.</summary>
        internal static GameObject CreatePrefabRoot(string name)
        {
            GameObject go = new GameObject(name);
            go.transform.DetachFromParent();
            go.isPrefab = true;
            return go;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds a component (its [RequireComponent]s first); on an active object its Awake and OnEnable run now, Start before its first Update.</summary>
        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (componentType == typeof(RectTransform))
            {
                return transform as RectTransform ?? transform.ReplaceWithRectTransform();
            }
            if (componentType == typeof(Transform))
            {
                return transform;
            }
            AddRequiredComponents(componentType);
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            {
                Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            Component component = CreateComponent(componentType);
            SerializedFields.FillNulls(component);
            AttachComponent(component);
            MonoBehaviour mb = component as MonoBehaviour;
            if ((object)mb != null && activeInHierarchy)
            {
                mb.Activate();
            }
            return component;
        }

        /// <summary>
        /// A script as Unity makes it: through its parameterless constructor; a script that has none (only
        /// constructors with parameters) is made without running one, its engine side (the nearest base class
        /// with a parameterless constructor) set up.
        /// </summary>
        private static Component CreateComponent(Type componentType)
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            if (componentType.GetConstructor(any, null, Type.EmptyTypes, null) != null)
            {
                return (Component)Activator.CreateInstance(componentType, true);
            }
            object made = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(componentType);
            Type engine = componentType.BaseType;
            while (engine.GetConstructor(any, null, Type.EmptyTypes, null) == null)
            {
                engine = engine.BaseType;
            }
            engine.GetConstructor(any, null, Type.EmptyTypes, null).Invoke(made, null);
            return (Component)made;
        }

        internal void AddRequiredComponents(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && !required.IsAbstract && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
        }

        /// <summary>Puts a created component on this object without running its messages.</summary>
        internal void AttachComponent(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            MonoBehaviour mb = component as MonoBehaviour;
            if ((object)mb != null)
            {
                MonoBehaviour.Register(mb);
            }
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> results = new List<T>();
            foreach (Component c in components)
            {
                if (c is T)
                {
                    results.Add((T)(object)c);
                }
            }
            return results.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        /// <summary>Depth first over this object (always searched, as in Unity) and its children; without includeInactive only active children count.</summary>
        private Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component found = GetComponent(type);
            if (found != null)
            {
                return found;
            }
            Transform t = transform;
            for (int i = 0; i < t.childCount; i++)
            {
                GameObject child = t.GetChild(i).gameObject;
                if (includeInactive || child.m_ActiveSelf)
                {
                    found = child.GetComponentInChildren(type, includeInactive);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> results = new List<T>();
            foreach (Component c in CollectInChildren(typeof(T), includeInactive))
            {
                results.Add((T)(object)c);
            }
            return results.ToArray();
        }

        private List<Component> CollectInChildren(Type type, bool includeInactive)
        {
            List<Component> results = new List<Component>();
            if (includeInactive || activeInTree)
            {
                Collect(this, type, includeInactive, results);
            }
            return results;
        }

        private static void Collect(GameObject go, Type type, bool includeInactive, List<Component> results)
        {
            foreach (Component c in go.components)
            {
                if (type.IsInstanceOfType(c))
                {
                    results.Add(c);
                }
            }
            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                GameObject child = t.GetChild(i).gameObject;
                if (includeInactive || child.m_ActiveSelf)
                {
                    Collect(child, type, includeInactive, results);
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        /// <summary>This object or the nearest parent with the component; only active objects count.</summary>
        private Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; t != null; t = t.parentInternal)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    Component found = t.gameObject.GetComponent(type);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                // Every MonoBehaviour that is not destroyed receives the message, whether or not
                // its object is active in the hierarchy, unlike Unity, which sends no messages to
                // inactive objects.
                if (c is MonoBehaviour && !c.destroyed)
                {
                    received |= ((MonoBehaviour)c).ReceiveMessage(methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object and of its parents.</summary>
        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = transform; t != null; t = t.parentInternal)
            {
                foreach (Component c in t.gameObject.components.ToArray())
                {
                    if (c is MonoBehaviour && !c.destroyed)
                    {
                        received |= ((MonoBehaviour)c).ReceiveMessage(methodName, null);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>Every live GameObject, roots in order, each followed by its children (depth first).</summary>
        internal static List<GameObject> AllGameObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (Transform root in Transform.Roots())
            {
                AddTree(root, all);
            }
            return all;
        }

        private static void AddTree(Transform t, List<GameObject> all)
        {
            all.Add(t.gameObject);
            for (int i = 0; i < t.childCount; i++)
            {
                AddTree(t.GetChild(i), all);
            }
        }

        /// <summary>An active object by name, or by a "/" path (a leading "/" starts at a root).</summary>
        public static GameObject Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject go in AllGameObjects())
                {
                    if (go.name == name && go.activeInHierarchy)
                    {
                        return go;
                    }
                }
                return null;
            }
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            string rest = string.Join("/", parts, 1, parts.Length - 1);
            List<Transform> starts = fromRoot ? Transform.Roots() : AllGameObjects().ConvertAll(go => go.transform);
            foreach (Transform start in starts)
            {
                if (start.name == parts[0])
                {
                    Transform found = rest.Length == 0 ? start : start.Find(rest);
                    if (found != null && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in AllGameObjects())
            {
                // An undefined or null tag matches nothing here, so the result is an empty array,
                // unlike Unity, which throws for a tag that is not defined.
                if (go.m_Tag == tag && go.activeInHierarchy)
                {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }

        /// <summary>OnDisable over the active hierarchy, then OnDestroy over its components, then unlinks it from its parent.</summary>
        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = false;
            if (wasActive)
            {
                HierarchyActiveChanged(false);
            }
            List<GameObject> tree = new List<GameObject>();
            AddTree(transform, tree);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    c.DisposeComponent();
                }
            }
            transform.DetachFromParent();
            foreach (GameObject go in tree)
            {
                go.destroyed = true;
            }
        }

        /// <summary>A GameObject with the primitive's name and its mesh components (no mesh data: art is not drawn).</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            // Every primitive except the sphere gets a MeshCollider here, unlike Unity, which
            // gives a Cube a BoxCollider and a Capsule or Cylinder a CapsuleCollider; a component
            // type missing from this assembly is skipped without notice.
            foreach (string component in new[] { "UnityEngine.MeshFilter", "UnityEngine.MeshRenderer", type == PrimitiveType.Sphere ? "UnityEngine.SphereCollider" : "UnityEngine.MeshCollider" })
            {
                Type componentType = typeof(GameObject).Assembly.GetType(component);
                if (componentType != null)
                {
                    go.AddComponent(componentType);
                }
            }
            return go;
        }
    }
}
