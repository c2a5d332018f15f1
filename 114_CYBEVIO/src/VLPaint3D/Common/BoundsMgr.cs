/*
 * Computes a world-space box that encloses the visible renderers of an object hierarchy. When no
 * renderer qualifies, it uses the hierarchy's colliders instead, and if the result is still empty
 * it uses a unit box at the transform's position. GetBoundRenderers filters the renderers first,
 * and GetBounds then averages their centres to seed the box before growing it to cover each one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VLPaint3D.Common
{
    public class BoundsMgr
    {
        public static Bounds GetBounds(Transform transform)
        {
            Vector3 center = Vector3.zero;
            Renderer[] selectedChildrenRenderers = GetBoundRenderers(transform);
            foreach (Renderer renderer in selectedChildrenRenderers)
                center = center + renderer.bounds.center;
            if (selectedChildrenRenderers.Length != 0)
                center = center / selectedChildrenRenderers.Length;

            List<Collider> colliderList = new List<Collider>();
            if (selectedChildrenRenderers.Length == 0)
                colliderList.AddRange(transform.GetComponentsInChildren<Collider>());

            if (colliderList.Count > 0)
            {
                foreach (Collider collider in colliderList)
                    center = center + collider.bounds.center;
                center = center / colliderList.Count;
            }

            // Seeding the box at the averaged centre instead of the origin keeps the origin out of
            // the box, and Encapsulate then grows it to fit.
            Bounds bounds = new Bounds(center, Vector3.zero);
            foreach (Renderer renderer in selectedChildrenRenderers)
                bounds.Encapsulate(renderer.bounds);
            foreach (Collider collider in colliderList)
                bounds.Encapsulate(collider.bounds);

            // A zero-size box at the origin means nothing usable was found, so a 1×1×1 box centred
            // on the transform is returned instead.
            if (bounds.center == Vector3.zero && bounds.size == Vector3.zero)
            {
                bounds.center = transform.position;
                bounds.size = Vector3.one;
            }
            return bounds;
        }

        private static Renderer[] GetBoundRenderers(Transform root)
        {
            Renderer[] renderers = root.GetComponentsInChildren<Renderer>();
            List<Renderer> validRenderers = new List<Renderer>();
            
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i].GetComponent<ParticleSystem>() != null) continue; 
                if (renderers[i].bounds.size == Vector3.zero) continue;
                if(renderers[i] is BillboardRenderer)
                    continue;   // Skip billboards that must face the camera
                validRenderers.Add(renderers[i]);
            }
            renderers = validRenderers.ToArray();
            return renderers;
        }
    }
}
