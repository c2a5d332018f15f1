/*
 * Builds a cylinder mesh centred on the origin with its axis along Y, with or without end caps,
 * and puts it on a new or reused GameObject that has a renderer and a collider. GetModel walks the
 * rim once. For each slice it emits an optional top and bottom cap triangle and two side
 * triangles, each triangle with its own three unshared vertices and UVs, so the index list is
 * simply 0, 1, 2, 3 and so on. When the Material has a main texture, its tiling is scaled from the
 * cylinder's diameter before the material is assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    public class GenerateCylinder
    {
        /// <summary>
        /// A reused oldModel must already carry MeshFilter and MeshCollider components, plus a
        /// MeshRenderer when addMaterial is true, because the GetComponent results are used without
        /// checks. The default of 72 slices gives 5-degree steps.
        /// </summary>
        public static GameObject GetModel(GameObject oldModel, float radius, float height, Material material, bool addMaterial = true, int sectorCount = 72, bool isCover = true)
        {
            float totalSectorAngle = 360;
            float sectorAngle = 360.0f / sectorCount;
            float arcAngle = sectorAngle * Mathf.Deg2Rad;
            float halfHeight = height * 0.5f;
            // 0.5 / radius scales a rim coordinate in [-radius, radius] to [-0.5, 0.5], and the
            // later +0.5 moves it into [0, 1]. The cap texture therefore fills the unit square
            // centred on (0.5, 0.5); the start point (-radius, 0) maps to (0, 0.5).
            float invertRadius = (1 / radius) * 0.5f;
            Vector2 lastUV = new Vector2(0, 0.5f);
            // Side u runs from 2π down to 0 around the rim, so it spans about 6.28 texture widths,
            // while v is 1 on the top edge and 0 on the bottom edge.
            float maxWidth = Mathf.PI * 2;
            float lastCoordX = maxWidth;

            //The top point of cylinder
            Vector3 upCenter = new Vector3(0, halfHeight, 0);
            //The first rectangle first point of the upper circle, the lower circle
            Vector3 upFirstPoint = new Vector3(-radius, halfHeight, 0);
            List<Vector3> vertices;
            
            // Each slice adds 6 side vertices, plus 6 cap vertices when covered.
            if (isCover)
                vertices = new List<Vector3>(sectorCount * 4 * 3);
            else
                vertices = new List<Vector3>(sectorCount * 2 * 3);
            
            List<Vector2> uv = new List<Vector2>(vertices.Count);
            //The lower point of cylinder
            Vector3 downCenter = new Vector3(0, -halfHeight, 0);
            Vector3 downFirstPoint = new Vector3(-radius, -halfHeight, 0);

            //Start from the back
            float rotateAngle = -Mathf.PI * 0.5f;

            for(int i = 1; i <= sectorCount; ++i)
            {
                // The -π/2 offset puts the angle for i = 0 at (-radius, 0), matching upFirstPoint,
                // and i = sectorCount lands there again, which closes the ring. Example with 72
                // slices: i = 18 gives 90° − 90° = 0, so x = 0 and z = radius.
                float centerX = radius * Mathf.Sin(i * arcAngle + rotateAngle);
                float centerY = radius * Mathf.Cos(i * arcAngle + rotateAngle);
                float coordX = (1 - sectorAngle * i / totalSectorAngle) * maxWidth;
                Vector3 upSecondPoint = new Vector3(centerX, halfHeight, centerY);
                Vector3 downSecondPoint = new Vector3(centerX, -halfHeight, centerY);

                // The bottom cap lists second before first, which reverses its winding relative to
                // the top cap so that the two caps face opposite ways.
                if(isCover)
                {
                    vertices.Add(upCenter);
                    vertices.Add(upFirstPoint);
                    vertices.Add(upSecondPoint);

                    vertices.Add(downCenter);
                    vertices.Add(downSecondPoint);
                    vertices.Add(downFirstPoint);
                }

                vertices.Add(upFirstPoint);
                vertices.Add(downFirstPoint);
                vertices.Add(downSecondPoint);

                vertices.Add(upFirstPoint);
                vertices.Add(downSecondPoint);
                vertices.Add(upSecondPoint);

                Vector2 uvPoint = new Vector2(centerX * invertRadius + 0.5f, centerY * invertRadius + 0.5f);

                if (isCover)
                {
                    uv.Add(new Vector2(0.5f, 0.5f));
                    uv.Add(lastUV);
                    uv.Add(uvPoint);

                    uv.Add(new Vector2(0.5f, 0.5f));
                    uv.Add(uvPoint);
                    uv.Add(lastUV);
                }

                uv.Add(new Vector2(lastCoordX, 1f));
                uv.Add(new Vector2(lastCoordX, 0));
                uv.Add(new Vector2(coordX, 0));
                uv.Add(new Vector2(lastCoordX, 1f));
                uv.Add(new Vector2(coordX, 0));
                uv.Add(new Vector2(coordX, 1f));

                // This slice's end becomes the next slice's start.
                upFirstPoint = upSecondPoint;
                downFirstPoint = downSecondPoint;

                lastUV = uvPoint;
                lastCoordX = coordX;
            }

            List<int> triangles = new List<int>(vertices.Count);
            for(int i=0; i<vertices.Count; i+=3)
            {
                triangles.Add(i);
                triangles.Add(i+1);
                triangles.Add(i+2);
            }

            bool newCreate = false;
            GameObject newModel = oldModel;
            
            if (newModel == null)
            {
                newCreate = true;
                newModel = new GameObject("Cylinder", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
            }

            Mesh newMesh = null;
            
            if (newCreate)
            {
                newMesh = new Mesh();
                newMesh.vertices = vertices.ToArray();
                newMesh.triangles = triangles.ToArray();

                MeshFilter meshFilter = newModel.GetComponent<MeshFilter>();
                meshFilter.mesh = newMesh;
            }
            else
            {
                // MeshFilter.mesh gives the model's own mesh instance. It is cleared first so that
                // old indices cannot point past a changed vertex count while the arrays are
                // replaced.
                MeshFilter meshFilter = newModel.GetComponent<MeshFilter>();
                newMesh = meshFilter.mesh;
                newMesh.Clear();
                newMesh.vertices = vertices.ToArray();
                newMesh.triangles = triangles.ToArray();
            }
            
            // UVs are set after the vertices because their length must match the vertex count.
            // Since no vertex is shared between triangles, the recalculated normals leave each
            // face flat-shaded.
            newMesh.uv = uv.ToArray();
            newMesh.RecalculateBounds();
            newMesh.RecalculateNormals();

            if (addMaterial)
            {
                if (material != null && material.HasProperty("_MainTex"))
                {
                    Texture mainTex = material.GetTexture("_MainTex");

                    if (mainTex != null)
                    {
                        // This gives tiling per texel: radius 1 with a 256×256 texture scales by
                        // 2/256 ≈ 0.0078. The change is made on the passed Material itself, so
                        // every renderer sharing it sees the new scale.
                        float diameter = radius * 2;
                        
                        if (diameter != 0)
                            material.SetTextureScale("_MainTex", new Vector2(diameter / mainTex.width, diameter / mainTex.height));
                    }
                }

                MeshRenderer meshRenderer = newModel.GetComponent<MeshRenderer>();
                meshRenderer.material = material;
            }

            MeshCollider meshCollider = newModel.GetComponent<MeshCollider>();
            meshCollider.sharedMesh = newMesh;
            
            return newModel;
        }
    }
}
