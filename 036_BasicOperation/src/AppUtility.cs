using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// Object helpers of the gizmos and the editor; layers, activity, camera corners, parent scale
    /// and deep child lookup as the chart, shape and media components have them.
    /// </summary>
    public static class AppUtility
    {
        public static void SetLayer(GameObject gameObject, int layerId, bool containChildren = true)
        {
            PriviZo.ThreeDChart.AppUtility.SetLayer(gameObject, layerId, containChildren);
        }

        public static bool SetActive(Component com, bool active = true)
        {
            return PriviZo.ThreeDChart.AppUtility.SetActive(com, active);
        }

        public static Vector3[] GetCorners(Camera theCamera, float distance)
        {
            return PriviZo.ShapeComponent.AppUtility.GetCorners(theCamera, distance);
        }

        public static Vector3 GetParentScale(Transform trans)
        {
            return PriviZo.ShapeComponent.AppUtility.GetParentScale(trans);
        }

        public static T FindDeepChildComp<T>(GameObject target, string childName, bool includeInactive = true) where T : Component
        {
            return PriviZo.MediaComponent.AppUtility.FindDeepChildComp<T>(target, childName, includeInactive);
        }

        /// <summary>
        /// The nearest of the transform and its ancestors whose layer is in the layer mask, or null.
        /// </summary>
        public static Transform FindSpecificFather(Transform trans, int layerMask)
        {
            for (Transform current = trans; current != null; current = current.parent)
            {
                if ((layerMask & (1 << current.gameObject.layer)) != 0)
                {
                    return current;
                }
            }
            return null;
        }
    }
}
