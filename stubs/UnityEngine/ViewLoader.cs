// Part of the Unity stand-in (no Unity type): makes the assets that Resources and AssetBundle load from the JSON files
// shipped under Assets/ in their place. A view (a prefab) is an object tree:
//   {"name": "Dlg", "active": true, "tag": "Untagged", "layer": 5,
//    "components": [{"type": "UnityEngine.UI.Button"},
//                   {"type": "Full.Name.Of.Script", "fields": {"title": {"ref": "Top/Title"}, "count": 3, "size": [1, 2]}}],
//    "children": [{"name": "Top", "children": [{"name": "Title", "components": [{"type": "UnityEngine.UI.Text"}]}]}]}
// Component types are found by full name among the loaded assemblies and those they reference. A field value is a string, number or bool, an array
// (a list, or the floats of a Vector2/3/4, Color, Rect or Quaternion), or {"ref": "path"}: the object at that path from the
// view's root ("" is the root), as a GameObject, Transform or component by the field's type. Fields and settable properties
// of any access are set, before any script of the copy runs. Any other asset is {"type": "Full.Type.Name"} with optional
// "fields", and for a TextAsset "text" or "file" (a path from the JSON file's folder). Art (textures, sprites, meshes,
// materials, shaders, sounds, fonts...) is never drawn: a blank placeholder of the asked type stands in for it; a field of
// an art type given a string (e.g. a renderer's "sharedMaterials": ["Body"]) gets a placeholder of that name; one given an
// asset entry ({"type": "UnityEngine.Mesh", "fields": {"vertices": [[0, 0, 0], ...]}}) gets that asset, and a struct field
// given an object ({"boneIndex0": 0, "weight0": 1}) gets a struct with those fields. An event field given a list gets those
// persistent calls, e.g. a Toggle's "onValueChanged": [{"target": {"ref": "Panel"}, "method": "SetActive"}].
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class ViewLoader
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static object ParseJson(string text)
        {
            return new JsonUtility.Parser(text).ParseRoot();
        }

        /// <summary>The type of that full name in any loaded assembly, or null.</summary>
        internal static Type FindType(string fullName)
        {
            Type found;
            if (!s_Types.TryGetValue(fullName, out found))
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    found = assembly.GetType(fullName);
                    if (found != null)
                    {
                        break;
                    }
                }
                found = found ?? FindInReferences(fullName);
                s_Types[fullName] = found;
            }
            return found;
        }

        /// <summary>
        /// The type of that full name in an assembly a loaded one references, loaded by that reference (Unity loads all of
        /// the player's assemblies at its start), or null.
        /// </summary>
        private static Type FindInReferences(string fullName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
                {
                    try
                    {
                        Type found = Assembly.Load(reference).GetType(fullName);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
            }
            return null;
        }

        /// <summary>Whether an entry (a JSON object) describes a view rather than another asset.</summary>
        internal static bool IsView(Dictionary<string, object> entry)
        {
            return !entry.ContainsKey("type");
        }

        /// <summary>Art: the asset types that get a blank placeholder when nothing describes them.</summary>
        internal static bool IsArt(Type type)
        {
            return type != typeof(Object) && typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(GameObject)
                && !typeof(Component).IsAssignableFrom(type) && type != typeof(TextAsset) && !typeof(ScriptableObject).IsAssignableFrom(type);
        }

        /// <summary>An empty asset of the type, named so.</summary>
        internal static Object Placeholder(Type type, string name)
        {
            Object asset;
            if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                asset = new Texture2D(4, 4);
            }
            else if (type == typeof(Sprite))
            {
                asset = Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(Material))
            {
                asset = new Material(Shader.Find("Standard"));
            }
            else
            {
                asset = (Object)Activator.CreateInstance(type, true);
            }
            asset.name = name;
            return asset;
        }

        /// <summary>The asset an entry describes: a view's root GameObject, or an asset of the entry's type; null if the type is unknown.</summary>
        internal static Object Make(Dictionary<string, object> entry, string name, string folder)
        {
            if (IsView(entry))
            {
                return BuildView(entry, name);
            }
            string typeName = Convert.ToString(entry["type"], CultureInfo.InvariantCulture);
            Type type = FindType(typeName);
            if (type == null || !typeof(Object).IsAssignableFrom(type))
            {
                Debug.LogError("No asset type " + typeName + " for " + name);
                return null;
            }
            Object asset = type == typeof(TextAsset) ? new TextAsset() : Placeholder(type, name);
            asset.name = name;
            TextAsset text = asset as TextAsset;
            object value;
            if (text != null && entry.TryGetValue("text", out value))
            {
                text.m_Bytes = Encoding.UTF8.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            if (text != null && entry.TryGetValue("file", out value))
            {
                text.m_Bytes = File.ReadAllBytes(Path.Combine(folder, Convert.ToString(value, CultureInfo.InvariantCulture)));
            }
            if (entry.TryGetValue("fields", out value))
            {
                SetFields(asset, value as Dictionary<string, object>, null);
            }
            return asset;
        }

        /// <summary>Builds a view as a prefab: out of the scene, no script runs until Instantiate copies it.</summary>
        internal static GameObject BuildView(Dictionary<string, object> view, string name)
        {
            object given;
            GameObject root = new GameObject(view.TryGetValue("name", out given) ? Convert.ToString(given, CultureInfo.InvariantCulture) : name);
            // Built inactive among the scene's roots (a RectTransform can only take a Transform's place there), then made a prefab.
            root.SetActive(false);
            List<KeyValuePair<Component, Dictionary<string, object>>> pending = new List<KeyValuePair<Component, Dictionary<string, object>>>();
            BuildNode(root, view, pending);
            root.transform.DetachFromParent();
            root.isPrefab = true;
            root.SetActive(!view.TryGetValue("active", out given) || !false.Equals(given));
            foreach (KeyValuePair<Component, Dictionary<string, object>> item in pending)
            {
                SetFields(item.Key, item.Value, root.transform);
            }
            return root;
        }

        private static void BuildNode(GameObject go, Dictionary<string, object> node, List<KeyValuePair<Component, Dictionary<string, object>>> pending)
        {
            object value;
            if (node.TryGetValue("tag", out value))
            {
                go.tag = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (node.TryGetValue("layer", out value))
            {
                go.layer = Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            if (node.TryGetValue("components", out value))
            {
                foreach (object item in (List<object>)value)
                {
                    Dictionary<string, object> spec = (Dictionary<string, object>)item;
                    string typeName = Convert.ToString(spec["type"], CultureInfo.InvariantCulture);
                    Type type = FindType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogError("No component type " + typeName + " for " + go.name);
                        continue;
                    }
                    Component component = type == typeof(Transform) ? go.transform : go.AddComponent(type);
                    if (component != null && spec.TryGetValue("fields", out value))
                    {
                        pending.Add(new KeyValuePair<Component, Dictionary<string, object>>(component, (Dictionary<string, object>)value));
                    }
                }
            }
            if (node.TryGetValue("children", out value))
            {
                foreach (object item in (List<object>)value)
                {
                    Dictionary<string, object> childNode = (Dictionary<string, object>)item;
                    object childName;
                    GameObject child = new GameObject(childNode.TryGetValue("name", out childName) ? Convert.ToString(childName, CultureInfo.InvariantCulture) : "GameObject");
                    child.transform.SetParent(go.transform, false);
                    BuildNode(child, childNode, pending);
                }
            }
            if (node.TryGetValue("active", out value) && false.Equals(value))
            {
                go.SetActive(false);
            }
        }

        /// <summary>Sets each named field (or settable property) of the target, looking through its base classes.</summary>
        private static void SetFields(object target, Dictionary<string, object> fields, Transform root)
        {
            if (fields == null)
            {
                return;
            }
            foreach (KeyValuePair<string, object> field in fields)
            {
                bool set = false;
                try
                {
                    for (Type t = target.GetType(); t != null && !set; t = t.BaseType)
                    {
                        FieldInfo f = t.GetField(field.Key, AnyInstance);
                        PropertyInfo p = f == null ? t.GetProperty(field.Key, AnyInstance) : null;
                        Type memberType = f != null ? f.FieldType : p != null ? p.PropertyType : null;
                        if (memberType != null && typeof(Events.UnityEventBase).IsAssignableFrom(memberType) && field.Value is List<object>)
                        {
                            AddPersistentCalls((Events.UnityEventBase)(f != null ? f.GetValue(target) : p.GetValue(target, null)), (List<object>)field.Value, root);
                            set = true;
                        }
                        else if (f != null)
                        {
                            f.SetValue(target, ToValue(field.Value, f.FieldType, root));
                            set = true;
                        }
                        else if (p != null && p.CanWrite)
                        {
                            p.SetValue(target, ToValue(field.Value, p.PropertyType, root), null);
                            set = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("Cannot set " + target.GetType().FullName + "." + field.Key + ": " + (e.InnerException ?? e).Message);
                    continue;
                }
                if (!set)
                {
                    Debug.LogError(target.GetType().FullName + " has no field " + field.Key);
                }
            }
        }

        /// <summary>An event's persistent calls: each {"target": {"ref": "path"}, "method": "SetActive"} calls the method of the
        /// GameObject at that path (of its component when "type" names one), with "arg" when given, else with the event's arguments.</summary>
        private static void AddPersistentCalls(Events.UnityEventBase unityEvent, List<object> calls, Transform root)
        {
            foreach (Dictionary<string, object> spec in calls)
            {
                object type;
                Type targetType = spec.TryGetValue("type", out type) ? FindType(Convert.ToString(type, CultureInfo.InvariantCulture)) : typeof(GameObject);
                Events.PersistentCall call = new Events.PersistentCall
                {
                    target = ToValue(spec["target"], targetType, root) as Object,
                    methodName = Convert.ToString(spec["method"], CultureInfo.InvariantCulture)
                };
                object arg;
                if (spec.TryGetValue("arg", out arg))
                {
                    call.hasArgument = true;
                    Dictionary<string, object> reference = arg as Dictionary<string, object>;
                    call.objectArgument = reference != null ? ToValue(reference, typeof(Object), root) as Object : null;
                    call.argument = reference != null ? null : Convert.ToString(arg, CultureInfo.InvariantCulture);
                }
                unityEvent.AddPersistentCall(call);
            }
        }

        private static object ToValue(object json, Type type, Transform root)
        {
            Dictionary<string, object> reference = json as Dictionary<string, object>;
            if (reference != null && reference.ContainsKey("ref"))
            {
                Transform found = root == null ? null : root.Find(Convert.ToString(reference["ref"], CultureInfo.InvariantCulture));
                if (found == null)
                {
                    Debug.LogError("No object at " + reference["ref"] + " in " + (root == null ? "the asset" : root.name));
                    return null;
                }
                if (type == typeof(GameObject))
                {
                    return found.gameObject;
                }
                return type.IsInstanceOfType(found) ? found : found.GetComponent(type);
            }
            // An asset described in place (e.g. a renderer's "sharedMesh": {"type": "UnityEngine.Mesh", "fields": {...}}), or a
            // struct or a serialized plain class by its fields (e.g. a BoneWeight {"boneIndex0": 0, "weight0": 1}, a
            // dropdown's option {"text": "Fast"}).
            if (reference != null && reference.ContainsKey("type"))
            {
                return Make(reference, type.Name, null);
            }
            if (reference != null && (type.IsValueType || (!typeof(Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)))
            {
                object boxed = Activator.CreateInstance(type);
                SetFields(boxed, reference, root);
                return boxed;
            }
            List<object> items = json as List<object>;
            if (items != null)
            {
                Type element = type.IsArray ? type.GetElementType() : (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null);
                if (element != null)
                {
                    IList list = type.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                    for (int i = 0; i < items.Count; i++)
                    {
                        object item = ToValue(items[i], element, root);
                        if (type.IsArray)
                        {
                            list[i] = item;
                        }
                        else
                        {
                            list.Add(item);
                        }
                    }
                    return list;
                }
                Type[] floats = new Type[items.Count];
                object[] values = new object[items.Count];
                for (int i = 0; i < items.Count; i++)
                {
                    floats[i] = typeof(float);
                    values[i] = Convert.ToSingle(items[i], CultureInfo.InvariantCulture);
                }
                return type.GetConstructor(floats).Invoke(values);
            }
            if (json == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (json is string && IsArt(type))
            {
                return Placeholder(type, (string)json);
            }
            if (type.IsEnum)
            {
                return json is string ? Enum.Parse(type, (string)json) : Enum.ToObject(type, Convert.ToInt64(json, CultureInfo.InvariantCulture));
            }
            return Convert.ChangeType(json, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }
    }
}
