/*
 * Extension that looks up a child of a Transform by path and returns its component of type T, or
 * null when no such child exists.
 */
using UnityEngine;
using RallaTor.Scripts.View;

namespace RallaTor.Scripts.View
{
    internal static class ExtensionMethod
    {
        /// <summary>
        /// 获取子节点上的组件
        /// </summary>
        internal static T GetChildCompoenet<T>(this Transform trans, string name) where T : Component
        {
            Transform child = trans.Find(name);
            if (child != null)
            {
                return child.GetComponent<T>();
            }
            return default(T);
        }
    }
}
