/*
 * Reports whether a transform's GameObject, or any ancestor's, has its own active flag off. It
 * checks the transform and then its parent, and recurses upward; null gives false. Each level past
 * the root is logged.
 */
using UnityEngine;

namespace GifPlugin
{
    public class GameObjectHelper
    {
        public static bool IsHeriachachyDisactive(Transform trans)
        {
            if (trans == null)
            {
                return false;
            }
            bool isParentActive = false;
            if (!trans.gameObject.active)
            {
                return true;
            }

            Transform parent = trans.parent;
            if (parent == null)
            {   
                Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@");
                // The transform was already found active, so at the root this always returns
                // false.
                return !trans.gameObject.active;
            }
            if (!parent.gameObject.active)
            {
                return true;
            }
            
            Debug.Log($"@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@++++++++++++{parent.name}");
            isParentActive = IsHeriachachyDisactive(parent);

            return isParentActive;
        }
    }
}
