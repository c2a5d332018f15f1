/*
 * Finds the item root of a GameObject, which is its highest ancestor carrying TagLayerManager's
 * root item tag.
 */
#pragma warning disable 0618

using UnityEngine;

namespace BasicOperation
{
    public class TransformHelper
    {
        //所有操作对象的根结点
        public static GameObject GetRootItem(GameObject target)
        {
            GameObject rootGameObject = target;
            if (rootGameObject != null)
            {
                Transform targetTransform = rootGameObject.transform;

                if (!string.IsNullOrEmpty(TagLayerManager.Instance.RootItemTag))
                {
                    // The walk climbs all the way up without stopping, so the highest tagged
                    // ancestor wins and the target itself is never tested. For a tagged A over a
                    // tagged B over C, GetRootItem(C) returns A. An empty tag or a null target
                    // returns the input.
                    while (targetTransform != null)
                    {
                        targetTransform = targetTransform.parent;
                        if (targetTransform != null && targetTransform.gameObject.CompareTag(TagLayerManager.Instance.RootItemTag))
                        {
                            rootGameObject = targetTransform.gameObject;
                        }
                    }
                }
            }
            return rootGameObject;
        }
    }
}
