/*
 * Holds the skinned mesh renderer that VirtualBoneSystem builds helper bones on, plus a root
 * object.
 */
using UnityEngine;

namespace HDAvatarEditer
{
    public class VirtualSkeleton : MonoBehaviour
    {
        public SkinnedMeshRenderer VirtualSkeletonRenderer;

        public GameObject RootBone;

        public void FindRelativeVertices()
        {

        }
    }
}
