/*
 * A component with one setting; its static check returns false for any transform, whatever
 * includeChild holds.
 */
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    [System.Obsolete("Please don't use this.")]
    public class InputIgnoreDeactivate : MonoBehaviour
    {
        public bool includeChild = true;

        public static bool IsIgnoreDeactivateObj(Transform tran)
        {
            return false;
        }
    }
}
