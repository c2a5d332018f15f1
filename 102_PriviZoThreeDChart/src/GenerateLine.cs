/*
 * Builds a 3D tube mesh along a polyline. Each segment becomes a rectangular tube, height wide
 * across the line in the XY plane and depth thick along z, with flat caps at both ends and mitred
 * joints at inner points. GetModel creates or reuses a GameObject and fills non-indexed vertex,
 * triangle and UV arrays one segment at a time. Each segment's end cross-section is carried
 * forward as the next segment's start. The arrays then go to the MeshFilter, an optional
 * MeshCollider and the MeshRenderer, while VectorAngle supplies the signed corner angle that the
 * mitre needs.
 */
using System;
using System.Linq;
using UnityEngine;

namespace PriviZo.ThreeDChart {
    /// <summary>
    /// Generate Line by points info.
    /// Line has 8 count triangle.
    /// three endpoint use one uv point.
    /// </summary>
    public class GenerateLine {

        /// <summary>
        /// Get Line model by points info.
        /// </summary>
        /// <returns>Return Line model.</returns>
        /// <param name="oldModel">Line model prefab.</param>
        /// <param name="points">Point info.</param>
        /// <param name="height">Line height.</param>
        /// <param name="depth">Line depth.</param>
        /// <param name="material">Line use material.</param>
        public static GameObject GetModel(GameObject oldModel, Vector3[] points, float height, float depth, Material material, bool addMaterial = true, bool attachCollider = true) {
            // Set only when the GameObject is created here; below it chooses between building a
            // fresh Mesh and clearing and refilling the MeshFilter's existing one.
            bool newMesh = false;
            GameObject gameObject = oldModel;
            if (gameObject == null) {//没有model则创建
                newMesh = true;
                Type[] componentTypes;
                if (attachCollider) {
                    componentTypes = new Type[] { typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider) };
                } else {
                    componentTypes = new Type[] { typeof(MeshFilter), typeof(MeshRenderer) };
                }
                // A reused oldModel keeps its own components; a missing MeshCollider is added
                // later when attachCollider is true.
                gameObject = new GameObject("Line", componentTypes);
            }
            // An empty or single-point array forms no segment, so that case goes to the else
            // branch, which only empties the mesh.
            if (points.Length > 1) {

                // Total polyline length, used to spread the v texture coordinate in proportion to
                // the distance travelled along the line.
                float lineLength = 0;
                for (int i = 1; i < points.Length; i++) {
                    lineLength += (points[i] - points[i - 1]).magnitude;
                }

                float centenerHeight = height * 0.5f;
                float centenerDepth = depth * 0.5f;

                // Triangles share no vertices. Each segment uses 8 triangles (four sides, two
                // each), and each end cap adds 6 vertices. For example, 3 points give 2*24+12 = 60
                // vertices.
                Vector3[] vertices = new Vector3[(points.Length - 1) * 8 * 3 + 12];
                int[] triangles = new int[vertices.Length];
                Vector2[] uv = new Vector2[vertices.Length];

                // vertex1..vertex4 hold the current start cross-section: 1 and 3 lie on the
                // +widthDirection side and 2 and 4 on the other; 1 and 2 are at +z, 3 and 4 at -z.
                Vector3 vertex1 = Vector3.zero;
                Vector3 vertex2 = Vector3.zero;
                Vector3 vertex3 = Vector3.zero;
                Vector3 vertex4 = Vector3.zero;

                int vertexIndex = 0;
                int uvIndex = 0;

                float uvV = 0;

                for (int i = 0; i < points.Length - 1; i++) {
                    Vector3 point1 = points[i];
                    Vector3 point2 = points[i + 1];

                    float distance = (point2 - point1).magnitude;

                    if (i == 0) {
                        // A 90-degree turn about the back axis gives the segment's perpendicular
                        // in the XY plane. For a segment running toward +x, point1 - point2 points
                        // to -x and this yields +y, so vertex1 and vertex3 form the upper edge.
                        Vector3 widthDirection = Quaternion.AngleAxis(90, Vector3.back) * (point1 - point2).normalized;
                        vertex1 = point1 + widthDirection * centenerHeight + Vector3.forward * centenerDepth;
                        vertex2 = point1 - widthDirection * centenerHeight + Vector3.forward * centenerDepth;
                        vertex3 = point1 + widthDirection * centenerHeight + Vector3.back * centenerDepth;
                        vertex4 = point1 - widthDirection * centenerHeight + Vector3.back * centenerDepth;

                        // Start cap: two triangles across the first cross-section, all with UV
                        // (0,0).
                        vertices[vertexIndex++] = vertex2;
                        vertices[vertexIndex++] = vertex1;
                        vertices[vertexIndex++] = vertex3;

                        vertices[vertexIndex++] = vertex2;
                        vertices[vertexIndex++] = vertex3;
                        vertices[vertexIndex++] = vertex4;

                        for (int j = 0; j < 6; j++) {
                            uv[uvIndex++] = Vector3.zero;
                        }
                    }

                    Vector3 vertex1_1 = Vector3.zero;
                    Vector3 vertex2_1 = Vector3.zero;
                    Vector3 vertex3_1 = Vector3.zero;
                    Vector3 vertex4_1 = Vector3.zero;
                    // An inner point gets one mitred cross-section shared by both segments meeting
                    // there, so the tube neither gaps nor overlaps at the corner.
                    if (i + 2 < points.Length) {
                        Vector3 point3 = points[i + 2];

                        // Signed angle at point2 between the two segments, measured in XY only
                        // because the arguments convert to Vector2.
                        float angle = VectorAngle(point1 - point2, point3 - point2);

                        // Turning point1 - point2 by half the signed angle puts it on the corner's
                        // bisector. For example, a right-angle turn gives a direction 45 degrees
                        // from each segment.
                        Vector3 point2Point1 = Quaternion.AngleAxis(angle * 0.5f, Vector3.back) * (point1 - point2);
                        point2Point1.Normalize();

                        // Flipping the bisector into y >= 0 keeps vertex1_1 and vertex3_1 on the
                        // same upper side as vertex1 and vertex3 for a line advancing toward +x.
                        if (point2Point1.y < 0) {
                            point2Point1 = -point2Point1;
                        }

                        // The offset solves offset * sin(angle/2) = centenerHeight, which keeps
                        // the tube's half-height perpendicular to both segments. A straight run
                        // (180 degrees) gives centenerHeight, and a 90-degree corner gives about
                        // 1.414 * centenerHeight.
                        float offset = centenerHeight / Mathf.Sin(Mathf.Abs(angle) * 0.5f * Mathf.Deg2Rad);

                        vertex1_1 = point2 + point2Point1 * offset + Vector3.forward * centenerDepth;
                        vertex2_1 = point2 - point2Point1 * offset + Vector3.forward * centenerDepth;
                        vertex3_1 = point2 + point2Point1 * offset + Vector3.back * centenerDepth;
                        vertex4_1 = point2 - point2Point1 * offset + Vector3.back * centenerDepth;
                    } else {
                        // The final point has no following segment, so its cross-section is square
                        // to the last segment.
                        Vector3 widthDirection = Quaternion.AngleAxis(90, Vector3.back) * (point1 - point2).normalized;
                        vertex1_1 = point2 + widthDirection * centenerHeight + Vector3.forward * centenerDepth;
                        vertex2_1 = point2 - widthDirection * centenerHeight + Vector3.forward * centenerDepth;
                        vertex3_1 = point2 + widthDirection * centenerHeight + Vector3.back * centenerDepth;
                        vertex4_1 = point2 - widthDirection * centenerHeight + Vector3.back * centenerDepth;
                    }

                    // Four side faces, two triangles each, in this order: upper (vertices 1 and
                    // 3), lower (2 and 4), +z face (1 and 2), then -z face (3 and 4).
                    vertices[vertexIndex++] = vertex3;
                    vertices[vertexIndex++] = vertex1;
                    vertices[vertexIndex++] = vertex1_1;

                    vertices[vertexIndex++] = vertex3;
                    vertices[vertexIndex++] = vertex1_1;
                    vertices[vertexIndex++] = vertex3_1;

                    vertices[vertexIndex++] = vertex2;
                    vertices[vertexIndex++] = vertex4;
                    vertices[vertexIndex++] = vertex4_1;

                    vertices[vertexIndex++] = vertex2;
                    vertices[vertexIndex++] = vertex4_1;
                    vertices[vertexIndex++] = vertex2_1;

                    vertices[vertexIndex++] = vertex1;
                    vertices[vertexIndex++] = vertex2;
                    vertices[vertexIndex++] = vertex2_1;

                    vertices[vertexIndex++] = vertex1;
                    vertices[vertexIndex++] = vertex2_1;
                    vertices[vertexIndex++] = vertex1_1;

                    vertices[vertexIndex++] = vertex4;
                    vertices[vertexIndex++] = vertex3;
                    vertices[vertexIndex++] = vertex3_1;

                    vertices[vertexIndex++] = vertex4;
                    vertices[vertexIndex++] = vertex3_1;
                    vertices[vertexIndex++] = vertex4_1;

                    // v covers this segment's share of the total length. For example, lengths 3
                    // and 1 give v from 0 to 0.75, then 0.75 to 1. u is 1 along one long edge of
                    // each face and 0 along the other, and all four faces repeat this pattern.
                    float vStart = uvV / lineLength;
                    float vEnd = (uvV + distance) / lineLength;
                    for (int k = 0; k < 4; k++) {
                        uv[uvIndex++] = new Vector2(1f, vStart);
                        uv[uvIndex++] = new Vector2(0f, vStart);
                        uv[uvIndex++] = new Vector2(0f, vEnd);

                        uv[uvIndex++] = new Vector2(1f, vStart);
                        uv[uvIndex++] = new Vector2(0f, vEnd);
                        uv[uvIndex++] = new Vector2(1f, vEnd);
                    }
                    uvV += distance;

                    // The end cross-section becomes the next start, so adjacent segments meet at
                    // identical corner positions.
                    vertex1 = vertex1_1;
                    vertex2 = vertex2_1;
                    vertex3 = vertex3_1;
                    vertex4 = vertex4_1;
                }

                // End cap across the last cross-section, with all six UVs at (1,1).
                vertices[vertexIndex++] = vertex4;
                vertices[vertexIndex++] = vertex3;
                vertices[vertexIndex++] = vertex1;

                vertices[vertexIndex++] = vertex4;
                vertices[vertexIndex++] = vertex1;
                vertices[vertexIndex++] = vertex2;

                for (int j = 0; j < 6; j++) {
                    uv[uvIndex++] = Vector3.one;
                }

                int triangleIndex = 0;
                // Indices are simply 0,1,2,... because vertices are laid out triangle by triangle;
                // unshared vertices also give RecalculateNormals flat per-face normals.
                for (int i = 0; i < triangles.Length; i += 3) {
                    triangles[triangleIndex++] = i;
                    triangles[triangleIndex++] = i + 1;
                    triangles[triangleIndex++] = i + 2;
                }
                Mesh mesh;
                if (newMesh) {
                    mesh = new Mesh();
                    mesh.vertices = vertices;
                    mesh.triangles = triangles;
                    MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
                    meshFilter.mesh = mesh;
                } else {
                    MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
                    mesh = meshFilter.mesh;
                    // Clearing first drops the old triangle indices, so they cannot refer past a
                    // vertex array of a different size.
                    meshFilter.mesh.Clear();
                    meshFilter.mesh.vertices = vertices;
                    meshFilter.mesh.triangles = triangles;
                }
                mesh.uv = uv;

                mesh.RecalculateBounds();
                mesh.RecalculateNormals();

                if (attachCollider) {
                    MeshCollider meshCollider = gameObject.GetComponent<MeshCollider>();
                    if (meshCollider == null) {
                        meshCollider = gameObject.AddComponent<MeshCollider>();
                    }
                    // Resetting sharedMesh to null before assigning makes the collider rebuild
                    // even when the mesh reference is unchanged.
                    meshCollider.sharedMesh = null;
                    meshCollider.sharedMesh = mesh;
                }
                if (addMaterial) {
                    MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
                    meshRenderer.material = material;
                }
            } else {
                // With fewer than two points the mesh is emptied, but the GameObject and its
                // components are kept and returned.
                MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
                meshFilter.mesh.Clear();
                meshFilter.mesh.RecalculateBounds();
                meshFilter.mesh.RecalculateNormals();
            }

            return gameObject;
        }

        #region private

        /// <summary>
        /// 向量的角度。逆时针为负，顺时针为正。
        /// </summary>
        /// <returns>The angle.</returns>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        private static float VectorAngle(Vector2 from, Vector2 to) {
            // Both inputs have z = 0, so the sign of the cross product's z gives the turning
            // direction, while Vector2.Angle gives the unsigned 0 to 180 size. For example, from
            // (1,0) to (0,1) gives cross.z = 1 and a result of -90.
            Vector3 cross = Vector3.Cross(from, to);
            float angle = Vector2.Angle(from, to);
            return cross.z > 0 ? -angle : angle;
        }

        #endregion

    }
}
