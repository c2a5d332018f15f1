/*
 * Builds a solid or ring-shaped sector mesh, swept from the +y axis toward +x in 5-degree slices,
 * with the given depth centred on z = 0. GetModel clamps its inputs and uses SingleSector when the
 * inner radius is about zero, otherwise ConcentricSector. It then writes the resulting lists into
 * a new or reused GameObject's MeshFilter and MeshCollider and applies the material with
 * radius-based texture tiling. Both builders emit unshared vertices triangle by triangle, and
 * CalcArcUV maps the swept angle onto the rim's v coordinate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PriviZo.ThreeDChart {
    /// <summary>
    /// Generate sector by angle and radius.
    /// Sector is made up of at most 72 pieces of 5 degrees.
    /// </summary>
    public class GenerateSector {

        private const int TOTAL_SECTOR_COUNT = 72;
        /// <summary>
        /// Get sector model.
        /// </summary>
        /// <returns>The model.</returns>
        /// <param name="oldModel">Old model.</param>
        /// <param name="outerCircleRadius">Outer circle radius.</param>
        /// <param name="innerCircleRadius">Inner circle radius.</param>
        /// <param name="depth">Sector depth,z axis size.</param>
        /// <param name="angle">Sector angle.</param>
        /// <param name="material">Sector material.</param>
        public static GameObject GetModel(GameObject oldModel, float outerCircleRadius, float innerCircleRadius, float depth, float angle, Material material) {

            //Check radius
            if (innerCircleRadius < 0) {
                Debug.LogWarning("Create Sector: Inner Circle Radius can't less than 0.");
                // A negative inner radius is treated as 0, which leads to a solid sector below.
                innerCircleRadius = 0;
            }
            if (outerCircleRadius <= innerCircleRadius) {
                // This is only a warning; generation still proceeds with the radii as given.
                Debug.LogWarning("Create Sector: Outer Circle Radius need more than Inner Circle Radius.");
            }
            // Angles outside 0 to 360 degrees are clamped; an angle of 0 yields no slices, so only
            // the two flat end faces are built.
            if (angle < 0) {
                angle = 0;
            } else if (angle > 360) {
                angle = 360;
            }

            // Front faces sit at z = -halfDepth and back faces at z = +halfDepth.
            float halfDepth = depth * 0.5f;

            //let sector sizeAngle = 5
            float sectorAngle = 5;
            // sector count
            int sectorCount = Mathf.CeilToInt(angle / sectorAngle);
            List<Vector3> vertices;
            List<int> triangles;
            List<Vector2> uv = null;

            //no center hole
            if (Mathf.Approximately(innerCircleRadius, 0)) {
                // Mathf.Approximately tolerates tiny float error, so a near-zero inner radius
                // still produces a solid sector without a hole.
                SingleSector(outerCircleRadius, angle, halfDepth, sectorAngle, sectorCount, out vertices, out triangles, out uv);
            } else {
                ConcentricSector(outerCircleRadius, innerCircleRadius, angle, halfDepth, sectorAngle, sectorCount, out vertices, out triangles, out uv);
            }

            bool newMesh = false;
            GameObject gameObject = oldModel;
            if (gameObject == null) {//没有model则创建
                newMesh = true;
                // New objects always get a MeshCollider; the reuse branch reads MeshFilter and
                // MeshCollider from oldModel without adding either.
                Type[] componentTypes = new Type[] { typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider) };
                gameObject = new GameObject("Sector", componentTypes);
            }
            Mesh mesh;
            MeshRenderer meshRenderer;
            if (newMesh) {
                mesh = new Mesh();
                mesh.vertices = vertices.ToArray();
                mesh.triangles = triangles.ToArray();
                mesh.uv = uv.ToArray();
                MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
                meshFilter.mesh = mesh;

                MeshCollider meshCollider = gameObject.GetComponent<MeshCollider>();
                meshCollider.sharedMesh = mesh;
            } else {
                MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
                mesh = meshFilter.mesh;
                // Clearing first drops the old triangle indices before a vertex list of a possibly
                // different length is assigned.
                meshFilter.mesh.Clear();
                meshFilter.mesh.vertices = vertices.ToArray();
                meshFilter.mesh.triangles = triangles.ToArray();
                meshFilter.mesh.uv = uv.ToArray();

                MeshCollider meshCollider = gameObject.GetComponent<MeshCollider>();
                meshCollider.sharedMesh = meshFilter.mesh;
            }

            mesh.RecalculateBounds();
            // Normals come out flat per face because no vertex is shared between triangles.
            mesh.RecalculateNormals();

            if (material != null && material.HasProperty("_MainTex")) {
                Texture diffuseTex = material.GetTexture("_MainTex");
                if (diffuseTex != null) {
                    // Tiling follows the slice's radial width and the texture's pixel size. For
                    // example, outer 2, inner 0 and a 256-pixel texture give scale 4 and tiling
                    // 4/256 = 0.015625, while a zero width leaves the tiling unchanged.
                    float scale = (outerCircleRadius - innerCircleRadius) * 2;
                    if (scale != 0) {
                        // The tiling is written onto the passed Material object itself, so it
                        // holds wherever that same Material is used.
                        material.SetTextureScale("_MainTex", new Vector2(scale / diffuseTex.width, scale / diffuseTex.height));
                    }
                }
            }
            meshRenderer = gameObject.GetComponent<MeshRenderer>();
            meshRenderer.material = material;

            return gameObject;
        }

        #region private method

        /// <summary>
        /// 生成实心扇形的网格数据
        /// </summary>
        private static void SingleSector(float outerCircleRadius, float angle, float halfDepth, float sectorAngle,
            int sectorCount, out List<Vector3> vertices, out List<int> triangles, out List<Vector2> uv) {
            // vertex1 and vertex3 lie on the centre axis at front and back depth; vertex2 and
            // vertex4 are the rim point on +y, the fixed start edge of the sweep.
            Vector3 vertex1 = new Vector3(0, 0, -halfDepth);
            Vector3 vertex2 = new Vector3(0, outerCircleRadius, -halfDepth);

            // Capacity covers 4 triangles per slice plus 2 triangles for each end face.
            vertices = new List<Vector3>((sectorCount * 4 + 4) * 3);
            uv = new List<Vector2>(vertices.Count);

            Vector3 vertex3 = new Vector3(0, 0, halfDepth);
            Vector3 vertex4 = new Vector3(0, outerCircleRadius, halfDepth);

            // Cap UVs map position planarly as u = x * 0.5 / r + 0.5 and v = y * 0.5 / r + 0.5.
            // The whole disc therefore fills the unit square, and the rim at +y starts at up =
            // (0.5, 1).
            float radiusUVScale = 1 / outerCircleRadius * 0.5f;
            Vector2 up = new Vector2(0.5f, 1);

            float lastArcUV = 1;

            float angleToArc = sectorAngle * Mathf.Deg2Rad;

            // Start face: the radial rectangle on the x = 0 plane, running from the centre to the
            // +y rim.
            vertices.Add(vertex1);
            vertices.Add(vertex3);
            vertices.Add(vertex4);

            vertices.Add(vertex1);
            vertices.Add(vertex4);
            vertices.Add(vertex2);

            uv.Add(new Vector2(0, 1));
            uv.Add(new Vector2(0, 0));
            uv.Add(new Vector2(1, 0));

            uv.Add(new Vector2(0, 1));
            uv.Add(new Vector2(1, 0));
            uv.Add(new Vector2(1, 1));

            for (int i = 1; i <= sectorCount; i++) {
                float arcUV = 0;
                float sinValue;
                float cosValue;

                if (i == sectorCount) {
                    // The last slice ends exactly at angle, using (sectorCount - 1) full steps
                    // plus the remainder. For example, 12 degrees gives 3 slices with lastAngle 2,
                    // ending at 10 + 2 = 12 degrees.
                    float lastAngle = angle - sectorAngle * (sectorCount - 1);
                    sinValue = outerCircleRadius * Mathf.Sin((i - 1) * angleToArc + lastAngle * Mathf.Deg2Rad);
                    cosValue = outerCircleRadius * Mathf.Cos((i - 1) * angleToArc + lastAngle * Mathf.Deg2Rad);
                    arcUV = CalcArcUV(angle);
                } else {
                    sinValue = outerCircleRadius * Mathf.Sin(i * angleToArc);
                    cosValue = outerCircleRadius * Mathf.Cos(i * angleToArc);
                    arcUV = CalcArcUV(sectorAngle * i);
                }

                // Points are (r sin t, r cos t), so t = 0 lies on +y and growing t turns toward
                // +x.
                Vector3 vertex5 = new Vector3(sinValue, cosValue, -halfDepth);

                // Each slice adds four triangles: the front wedge, the back wedge, then the outer
                // rim quad as two triangles.
                vertices.Add(vertex1);
                vertices.Add(vertex2);
                vertices.Add(vertex5);

                Vector3 vertex6 = new Vector3(sinValue, cosValue, halfDepth);

                vertices.Add(vertex3);
                vertices.Add(vertex6);
                vertices.Add(vertex4);

                vertices.Add(vertex2);
                vertices.Add(vertex4);
                vertices.Add(vertex6);

                vertices.Add(vertex2);
                vertices.Add(vertex6);
                vertices.Add(vertex5);

                Vector2 current = new Vector2(sinValue * radiusUVScale + 0.5f, cosValue * radiusUVScale + 0.5f);

                uv.Add(new Vector2(0.5f, 0.5f));
                uv.Add(up);
                uv.Add(current);

                uv.Add(new Vector2(0.5f, 0.5f));
                uv.Add(current);
                uv.Add(up);

                // Rim UVs hold u at 1 and move v by CalcArcUV from the slice's start angle to its
                // end angle.
                uv.Add(new Vector2(1, lastArcUV));
                uv.Add(new Vector2(1, lastArcUV));
                uv.Add(new Vector2(1, arcUV));

                uv.Add(new Vector2(1, lastArcUV));
                uv.Add(new Vector2(1, arcUV));
                uv.Add(new Vector2(1, arcUV));

                // The slice's far edge becomes the next slice's near edge, so neighbouring wedges
                // join without gaps.
                vertex2 = vertex5;
                vertex4 = vertex6;

                up = current;
                lastArcUV = arcUV;
            }

            // End face: the radial rectangle at the final angle, closing the solid.
            vertices.Add(vertex3);
            vertices.Add(vertex1);
            vertices.Add(vertex2);

            vertices.Add(vertex3);
            vertices.Add(vertex2);
            vertices.Add(vertex4);

            uv.Add(new Vector2(0, 0));
            uv.Add(new Vector2(0, 1));
            uv.Add(new Vector2(1, 1));

            uv.Add(new Vector2(0, 0));
            uv.Add(new Vector2(1, 1));
            uv.Add(new Vector2(1, 0));

            triangles = new List<int>(vertices.Count);
            for (int i = 0; i < vertices.Count; i += 3) {
                triangles.Add(i);
                triangles.Add(i + 1);
                triangles.Add(i + 2);

            }
        }

        /// <summary>
        /// Folds the angle so v is 1 at 0 degrees, 0 at 180 and back to 1 at 360; both 90 and 270
        /// give 0.5. The rim texture therefore mirrors about 180 degrees and matches itself at the
        /// 0/360 seam.
        /// </summary>
        private static float CalcArcUV(float angle) {
            float arcUV;
            if (angle > 180) {
                arcUV = (angle - 180) / 180;
            } else {
                arcUV = 1 - angle / 180;
            }
            return arcUV;
        }

        /// <summary>
        /// 生成同心环形扇形的网格数据
        /// </summary>
        private static void ConcentricSector(float outerCircleRadius, float innerCircleRadius, float angle, float halfDepth, float sectorAngle,
            int sectorCount, out List<Vector3> vertices, out List<int> triangles, out List<Vector2> uv) {
            vertices = new List<Vector3>((sectorCount + 1) * 4);
            uv = new List<Vector2>(vertices.Count);

            // vertex1 and vertex3 are the outer rim, and vertex2 and vertex4 the inner rim, on +y
            // at front and back depth.
            Vector3 vertex1 = new Vector3(0, outerCircleRadius, -halfDepth);
            Vector3 vertex2 = new Vector3(0, innerCircleRadius, -halfDepth);
            Vector3 vertex3 = new Vector3(0, outerCircleRadius, halfDepth);
            Vector3 vertex4 = new Vector3(0, innerCircleRadius, halfDepth);

            float radiusUVScale = 1 / outerCircleRadius * 0.5f;

            Vector2 up = new Vector2(0.5f, 1);
            // down is the inner rim's start in the same planar mapping as up; for example, inner 1
            // and outer 2 give (0.5, 0.75).
            Vector2 down = new Vector2(0.5f, innerCircleRadius / outerCircleRadius * 0.5f + 0.5f);
            float lastArcUV = 1;
            float angleToArc = sectorAngle * Mathf.Deg2Rad;

            // Start face: the radial rectangle between the inner and outer rim on the x = 0 plane.
            vertices.Add(vertex2);
            vertices.Add(vertex4);
            vertices.Add(vertex3);

            vertices.Add(vertex2);
            vertices.Add(vertex3);
            vertices.Add(vertex1);

            uv.Add(new Vector2(0, 1));
            uv.Add(new Vector2(0, 0));
            uv.Add(new Vector2(1, 0));

            uv.Add(new Vector2(0, 1));
            uv.Add(new Vector2(1, 0));
            uv.Add(new Vector2(1, 1));

            for (int i = 1; i <= sectorCount; i++) {
                float arcUV = 0;
                float sinOuterValue;
                float cosOuterValue;
                float sinInnerValue;
                float cosInnerValue;
                if (i == sectorCount) {
                    float lastAngle = angle - sectorAngle * (sectorCount - 1);
                    sinOuterValue = outerCircleRadius * Mathf.Sin((i - 1) * angleToArc + lastAngle * Mathf.Deg2Rad);
                    cosOuterValue = outerCircleRadius * Mathf.Cos((i - 1) * angleToArc + lastAngle * Mathf.Deg2Rad);
                    sinInnerValue = innerCircleRadius * Mathf.Sin((i - 1) * angleToArc + lastAngle * Mathf.Deg2Rad);
                    cosInnerValue = innerCircleRadius * Mathf.Cos((i - 1) * angleToArc + lastAngle * Mathf.Deg2Rad);
                    arcUV = CalcArcUV(angle);
                } else {
                    sinOuterValue = outerCircleRadius * Mathf.Sin(i * angleToArc);
                    cosOuterValue = outerCircleRadius * Mathf.Cos(i * angleToArc);
                    sinInnerValue = innerCircleRadius * Mathf.Sin(i * angleToArc);
                    cosInnerValue = innerCircleRadius * Mathf.Cos(i * angleToArc);
                    arcUV = CalcArcUV(sectorAngle * i);
                }

                Vector3 vertex5 = new Vector3(sinOuterValue, cosOuterValue, -halfDepth);
                Vector3 vertex6 = new Vector3(sinInnerValue, cosInnerValue, -halfDepth);

                // Eight triangles per slice, two for each quad: the front ring, back ring, outer
                // rim and inner rim.
                vertices.Add(vertex2);
                vertices.Add(vertex1);
                vertices.Add(vertex5);

                vertices.Add(vertex2);
                vertices.Add(vertex5);
                vertices.Add(vertex6);

                Vector3 vertex7 = new Vector3(sinOuterValue, cosOuterValue, halfDepth);
                Vector3 vertex8 = new Vector3(sinInnerValue, cosInnerValue, halfDepth);

                vertices.Add(vertex7);
                vertices.Add(vertex3);
                vertices.Add(vertex4);

                vertices.Add(vertex7);
                vertices.Add(vertex4);
                vertices.Add(vertex8);

                vertices.Add(vertex1);
                vertices.Add(vertex3);
                vertices.Add(vertex7);

                vertices.Add(vertex1);
                vertices.Add(vertex7);
                vertices.Add(vertex5);

                vertices.Add(vertex4);
                vertices.Add(vertex2);
                vertices.Add(vertex6);

                vertices.Add(vertex4);
                vertices.Add(vertex6);
                vertices.Add(vertex8);

                // Inner rim points use the outer radius' UV scale too, so the ring caps cut their
                // hole out of the same disc image as a solid sector.
                Vector2 current = new Vector2(sinOuterValue * radiusUVScale + 0.5f, cosOuterValue * radiusUVScale + 0.5f);
                Vector2 currentInner = new Vector2(sinInnerValue * radiusUVScale + 0.5f, cosInnerValue * radiusUVScale + 0.5f);

                uv.Add(down);
                uv.Add(up);
                uv.Add(current);

                uv.Add(down);
                uv.Add(current);
                uv.Add(currentInner);

                uv.Add(current);
                uv.Add(up);
                uv.Add(down);

                uv.Add(current);
                uv.Add(down);
                uv.Add(currentInner);

                // The outer and inner rim quads both use this arc-based v range with u fixed at 1.
                uv.Add(new Vector2(1, lastArcUV));
                uv.Add(new Vector2(1, lastArcUV));
                uv.Add(new Vector2(1, arcUV));

                uv.Add(new Vector2(1, lastArcUV));
                uv.Add(new Vector2(1, arcUV));
                uv.Add(new Vector2(1, arcUV));

                uv.Add(new Vector2(1, lastArcUV));
                uv.Add(new Vector2(1, lastArcUV));
                uv.Add(new Vector2(1, arcUV));

                uv.Add(new Vector2(1, lastArcUV));
                uv.Add(new Vector2(1, arcUV));
                uv.Add(new Vector2(1, arcUV));

                vertex1 = vertex5;
                vertex2 = vertex6;
                vertex3 = vertex7;
                vertex4 = vertex8;

                up = current;
                down = currentInner;
                lastArcUV = arcUV;
            }

            // End face at the final angle; with an angle of 0 the loop adds nothing, and this face
            // lies on the start face with opposite winding.
            vertices.Add(vertex4);
            vertices.Add(vertex2);
            vertices.Add(vertex1);

            vertices.Add(vertex4);
            vertices.Add(vertex1);
            vertices.Add(vertex3);

            uv.Add(new Vector2(0, 0));
            uv.Add(new Vector2(0, 1));
            uv.Add(new Vector2(1, 1));

            uv.Add(new Vector2(0, 0));
            uv.Add(new Vector2(1, 1));
            uv.Add(new Vector2(1, 0));

            triangles = new List<int>(vertices.Count);
            for (int i = 0; i < vertices.Count; i += 3) {
                triangles.Add(i);
                triangles.Add(i + 1);
                triangles.Add(i + 2);
            }
        }

        #endregion
    }
}
