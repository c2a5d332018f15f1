/*
 * Holds Inspector references to a mirror skeleton's skinned renderer and root bone object.
 */
using UnityEngine;
namespace HDAvatarEditer {
    public class MirrorSkeleton : MonoBehaviour {

        public SkinnedMeshRenderer MirrorSkeletonRenderer;

        public GameObject RootBone;

    }
}
