// Part of the Unity stand-in (no Unity type): Instantiate's deep copy of a GameObject tree, its components and their serialized fields, with references inside the tree pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        private const int MaxDepth = 10;

        /// <summary>The copy, placed under parent (keeping its local values, or its world ones when worldSpace), or at position/rotation when given;
        /// its Awake and OnEnable run once it is all copied, if it is active.</summary>
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyComponent((Component)pair.Key, (Component)pair.Value, map);
                }
            }
            Transform from = source.transform;
            Transform to = copy.transform;
            if (parent != null)
            {
                to.DetachFromParent();
                to.parentInternal = parent;
                parent.children.Add(to);
            }
            if (worldSpace || parent == null)
            {
                to.rotation = rotation ?? from.rotation;
                to.position = position ?? from.position;
            }
            if (copy.activeInHierarchy)
            {
                copy.HierarchyActiveChanged(true);
            }
            return original is GameObject ? copy : map[original];
        }

        /// <summary>The GameObjects and (empty) components of the tree, linked, with no message run yet.</summary>
        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.hideFlags = source.hideFlags;
            copy.isStatic = source.isStatic;
            if (!source.activeSelf)
            {
                copy.SetActive(false);
            }
            map[source] = copy;
            Transform t = source.transform is RectTransform ? copy.transform.ReplaceWithRectTransform() : copy.transform;
            map[source.transform] = t;
            for (int i = 1; i < source.components.Count; i++)
            {
                Component c = source.components[i];
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.AttachComponent(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                Transform childCopy = CopyTree(child.gameObject, map).transform;
                childCopy.DetachFromParent();
                childCopy.parentInternal = t;
                t.children.Add(childCopy);
            }
            return copy;
        }

        private static void CopyComponent(Component from, Component to, Dictionary<Object, Object> map)
        {
            Transform fromTransform = from as Transform;
            if (fromTransform != null)
            {
                Transform toTransform = (Transform)to;
                toTransform.m_LocalPosition = fromTransform.m_LocalPosition;
                toTransform.m_LocalRotation = fromTransform.m_LocalRotation;
                toTransform.m_LocalScale = fromTransform.m_LocalScale;
            }
            if (from is Behaviour)
            {
                ((Behaviour)to).m_Enabled = ((Behaviour)from).m_Enabled;
            }
            CopyFields(from, to, map, 0);
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields.Of(from.GetType()))
            {
                object value = f.GetValue(from);
                f.SetValue(to, CopyValue(value, f.FieldType, f.GetValue(to), map, depth));
            }
        }

        private static object CopyValue(object value, Type type, object current, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return current is Object || current == null ? null : current;
            }
            Object unityObject = value as Object;
            if ((object)unityObject != null)
            {
                Object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : value;
            }
            Type valueType = value.GetType();
            if (valueType.IsValueType || value is string)
            {
                return value;
            }
            if (depth >= MaxDepth)
            {
                return current;
            }
            Type element = SerializedFields.ElementType(valueType);
            if (element != null)
            {
                IList list = (IList)value;
                IList copy = valueType.IsArray ? (IList)Array.CreateInstance(element, list.Count) : (IList)Activator.CreateInstance(valueType);
                for (int i = 0; i < list.Count; i++)
                {
                    object item = CopyValue(list[i], element, null, map, depth + 1);
                    if (valueType.IsArray)
                    {
                        copy[i] = item;
                    }
                    else
                    {
                        copy.Add(item);
                    }
                }
                return copy;
            }
            object instance = SerializedFields.Create(valueType);
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }
    }
}
