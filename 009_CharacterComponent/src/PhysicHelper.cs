/*
 * Finds a CapsuleCollider for a character. It uses the collider on the named child of the root if
 * there is one, and otherwise the first one found anywhere under the root.
 */
using UnityEngine;

namespace CharacterComponent
{
    public class PhysicHelper
    {
        public static CapsuleCollider FindCapsuleColliderFromGObj(GameObject rootGObj, string rootGObjName)
        {
            if (rootGObj == null || string.IsNullOrEmpty(rootGObjName))
            {
                return null;
            }

            CapsuleCollider capsuleCollider = null;
            // Transform.Find looks by name or slash path below the root, not at the root itself.
            // If it finds nothing, null is returned even when colliders exist elsewhere.
            Transform rootT = rootGObj.transform.Find(rootGObjName);
            if (rootT != null)
            {
                capsuleCollider = rootT.GetComponent<CapsuleCollider>();
                if (capsuleCollider == null)
                {
                    CapsuleCollider[] capsuleColliders = rootGObj.GetComponentsInChildren<CapsuleCollider>();
                    if (capsuleColliders != null && capsuleColliders.Length > 0)
                    {
                        capsuleCollider = capsuleColliders[0];
                    }
                }
            }

            return capsuleCollider;
        }
    }
}
