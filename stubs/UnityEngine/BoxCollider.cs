// Stands in for Unity's UnityEngine.BoxCollider: a box that keeps its centre and size and is hit by rays; added to a mesh, it fits the mesh as Unity's does.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        private Vector3 _center;
        private Vector3 _size = Vector3.one;
        private bool _fitted;

        public Vector3 center
        {
            get { Fit(); return _center; }
            set { _fitted = true; _center = value; }
        }

        public Vector3 size
        {
            get { Fit(); return _size; }
            set { _fitted = true; _size = value; }
        }

        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            return IntersectLocalBox(ray, LocalBounds(), out distance, out normal);
        }

        internal override Bounds LocalBounds()
        {
            return new Bounds(center, size);
        }

        /// <summary>Unity sizes a new box to the object's mesh; this does it on the first read that comes before any set.</summary>
        private void Fit()
        {
            if (_fitted)
            {
                return;
            }
            _fitted = true;
            MeshFilter filter = gameObject == null ? null : gameObject.GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null)
            {
                Bounds b = filter.sharedMesh.bounds;
                _center = b.center;
                _size = b.size;
            }
        }
    }
}
