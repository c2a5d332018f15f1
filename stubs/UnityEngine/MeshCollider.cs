// Stands in for Unity's UnityEngine.MeshCollider: keeps its mesh and convex flag and is hit by rays on its triangles.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        public bool convex { get; set; }

        /// <summary>The nearest of the mesh's triangles the ray crosses (either side), in world space.</summary>
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = float.MaxValue;
            normal = Vector3.zero;
            if (sharedMesh == null)
            {
                return false;
            }
            Vector3[] vertices = sharedMesh.vertices;
            int[] triangles = sharedMesh.triangles;
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 p0 = transform.TransformPoint(vertices[triangles[i]]);
                Vector3 e1 = transform.TransformPoint(vertices[triangles[i + 1]]) - p0;
                Vector3 e2 = transform.TransformPoint(vertices[triangles[i + 2]]) - p0;
                // Moller-Trumbore: the crossing's barycentric u, v and its distance t.
                Vector3 p = Vector3.Cross(ray.direction, e2);
                float det = Vector3.Dot(e1, p);
                if (Mathf.Abs(det) < 1e-12f)
                {
                    continue;
                }
                Vector3 s = ray.origin - p0;
                float u = Vector3.Dot(s, p) / det;
                Vector3 q = Vector3.Cross(s, e1);
                float v = Vector3.Dot(ray.direction, q) / det;
                float t = Vector3.Dot(e2, q) / det;
                if (u >= 0f && v >= 0f && u + v <= 1f && t >= 0f && t < distance)
                {
                    distance = t;
                    normal = Vector3.Cross(e1, e2).normalized;
                }
            }
            return distance < float.MaxValue;
        }

        internal override Bounds LocalBounds()
        {
            return sharedMesh == null ? base.LocalBounds() : sharedMesh.bounds;
        }
    }
}
