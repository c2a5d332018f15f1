/*
 * Returns the component of type T already on the same GameObject, adding one only when
 * GetComponent finds none.
 */
using UnityEngine;

namespace PriviZo.ShapeComponent {
    internal static class MethodExtensionForMonoBehaviourTransform {
        public static T GetOrAddComponent<T>(this Component child) where T : Component {
            T result = child.GetComponent<T>();
            if (result == null) {
                result = child.gameObject.AddComponent<T>();
            }
            return result;
        }
    }
}
