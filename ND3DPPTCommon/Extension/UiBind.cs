using System;
using System.Reflection;
using UnityEngine;

namespace ND3DPPTCommon.Extension
{
    /// <summary>
    /// Fills the [TransformBind] fields of a view's script from the view's children.
    /// </summary>
    public static class UiBind
    {
        /// <summary>
        /// Each field marked [TransformBind(path, type)], on the target's class and its bases, gets
        /// the child at the path under root: as a GameObject or Transform when the field is one,
        /// else as the component of the named type (the field's type when that one does not fit).
        /// A missing child or component is logged and leaves the field as it is.
        /// </summary>
        public static void AutoSetField(this object target, Transform root)
        {
            if (target == null || root == null)
            {
                return;
            }
            for (Type type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    TransformBindAttribute bind = (TransformBindAttribute)Attribute.GetCustomAttribute(field, typeof(TransformBindAttribute));
                    if (bind == null)
                    {
                        continue;
                    }
                    Transform child = string.IsNullOrEmpty(bind.Path) ? root : root.Find(bind.Path);
                    object value = child == null ? null : Resolve(child, bind.Type, field.FieldType);
                    if (value == null)
                    {
                        Debug.LogError(string.Format("UiBind: {0}.{1} finds no {2} at \"{3}\" under {4}", type.Name, field.Name,
                            (bind.Type ?? field.FieldType).Name, bind.Path, root.name));
                        continue;
                    }
                    field.SetValue(target, value);
                }
            }
        }

        private static object Resolve(Transform child, Type bindType, Type fieldType)
        {
            if (fieldType == typeof(GameObject))
            {
                return child.gameObject;
            }
            if (bindType != null && typeof(Component).IsAssignableFrom(bindType))
            {
                Component component = child.GetComponent(bindType);
                if (component != null && fieldType.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return typeof(Component).IsAssignableFrom(fieldType) ? child.GetComponent(fieldType) : null;
        }
    }
}
