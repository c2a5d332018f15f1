/*
 * Scene helpers for a depth-first child search by name, a component lookup up the parent chain,
 * and the four corners of a perspective camera's view at a given distance.
 */
using UnityEngine;

namespace ForegroundComponent
{

    public static  class Utils
    {
        public static Transform FindDeepChild(GameObject _target, string _childName, bool includeInactive = true)
        {
            Transform resultTrs = null;
            // A direct Find runs first, which also accepts a slash-separated path. Only if it
            // fails does the search recurse depth-first and return the first match.
            // includeInactive only skips inactive children below the target, not the target
            // itself.
            resultTrs = _target.transform.Find(_childName);
            if (resultTrs == null)
            {
                int count = _target.transform.childCount;
                for (int i = 0; i < count; ++i)
                {
                    Transform trs = _target.transform.GetChild(i);
                    if (!includeInactive && !trs.gameObject.activeSelf)
                    {
                        continue;
                    }
                    resultTrs = FindDeepChild(trs.gameObject, _childName, includeInactive);
                    if (resultTrs != null)
                        return resultTrs;
                }
            }
            return resultTrs;
        }
        public static T FindDeepChildComp<T>(GameObject _target, string _childName, bool includeInactive = true) where T : Component
        {
            Transform resultTrs = null;
            resultTrs = FindDeepChild(_target, _childName, includeInactive);

            if (resultTrs != null)
                return resultTrs.gameObject.GetComponent<T>();
            return null;
        }
        public static T GetComponentInParent<T>(GameObject obj) where T : Component
        {
            T t;
            t = default(T);
            // Checks obj itself before walking up through its parents, and returns null once the
            // root is passed without a match.
            t = obj.GetComponent<T>();
            if (t == null)
            {
                Transform parent = obj.transform.parent;
                if (parent != null)
                {
                    t = GetComponentInParent<T>(parent.gameObject);
                }
            }
            return t;
        }
        public static Vector3[] GetCorners(Camera theCamera, float distance)
        {
            var tx = theCamera.transform;
            return GetCorners(theCamera, tx, distance);
        }

        static public Vector3[] GetCorners(Camera theCamera, Transform tx, float distance)
        {
            Vector3[] corners = new Vector3[4];

            // The vertical field of view is used, and height and width are half-extents. At
            // distance 10 with a field of view of 60, height is 10 × tan 30° ≈ 5.77, and at an
            // aspect of 16/9 the width is ≈ 10.26.
            float halfFOV = (theCamera.fieldOfView * 0.5f) * Mathf.Deg2Rad;
            float aspect = theCamera.aspect;

            float height = distance * Mathf.Tan(halfFOV);
            float width = height * aspect;

            // Corners run top-left, top-right, bottom-left, bottom-right, and each is pushed
            // forward from the camera by distance.
            corners[0] = tx.position - tx.right * width;
            corners[0] += tx.up * height;
            corners[0] += tx.forward * distance;

            corners[1] = tx.position + tx.right * width;
            corners[1] += tx.up * height;
            corners[1] += tx.forward * distance;

            corners[2] = tx.position - tx.right * width;
            corners[2] -= tx.up * height;
            corners[2] += tx.forward * distance;

            corners[3] = tx.position + tx.right * width;
            corners[3] -= tx.up * height;
            corners[3] += tx.forward * distance;

            return corners;
        }
    }
}
