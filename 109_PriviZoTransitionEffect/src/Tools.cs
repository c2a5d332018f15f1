/*
 * GameObject extension helpers that fetch a component or add it when absent, and that set one
 * layer on an object and its children.
 */
using UnityEngine;

namespace PriviZo.TransitionEffect
{
    internal static class Tools 
    {
        /// <summary>
        /// cameraGo 是否有组件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cameraGo"></param>
        /// <returns></returns>
        public static T GetOrAddComponent<T>(this GameObject cameraGo)
            where T : MonoBehaviour
        {
            T t = cameraGo.GetComponent<T>();
            if (t == null)
                t = cameraGo.AddComponent<T>();

            return t;

        }

        public static void SetLayerForEntireHierarchy(this GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            // GetComponentsInChildren skips inactive children, so those keep their layer.
            var transforms = gameObject.GetComponentsInChildren<Transform>();
            foreach (var tran in transforms)
            {
                tran.gameObject.layer = layer;
            }
        }

    }
}
