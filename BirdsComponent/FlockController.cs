using UnityEngine;

namespace BirdsComponent
{
    /// <summary>
    /// A flock's settings on its root object: how many birds fly, the sphere they fly in and the sphere they
    /// start in (world units). Flying is drawn by the renderer, which is not rebuilt: the settings are kept.
    /// </summary>
    public class FlockController : MonoBehaviour
    {
        public int _childAmount;
        public float _positionSphere;
        public float _positionSphereHeight;
        public float _positionSphereDepth;
        public float _spawnSphere;
        public float _spawnSphereHeight;
        public float _spawnSphereDepth;
    }
}
