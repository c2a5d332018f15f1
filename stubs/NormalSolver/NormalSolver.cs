// Stands in for the NormalSolver script (smoothing-angle normals): a vertex's normal is the mean of the normals of the
// faces that meet at its position and lie within the angle of its own face.
using System.Collections.Generic;
using UnityEngine;

public static class NormalSolver
{
    public static void RecalculateNormals(this Mesh mesh, float angle)
    {
        float cosineThreshold = Mathf.Cos(angle * Mathf.Deg2Rad);
        Vector3[] vertices = mesh.vertices;
        Vector3[] normals = new Vector3[vertices.Length];
        Vector3[][] triNormals = new Vector3[mesh.subMeshCount][];
        // The corners that share a position, as (submesh, triangle, vertex).
        var corners = new Dictionary<Vector3, List<int[]>>(vertices.Length);

        for (int subMesh = 0; subMesh < mesh.subMeshCount; subMesh++)
        {
            int[] triangles = mesh.GetTriangles(subMesh);
            triNormals[subMesh] = new Vector3[triangles.Length / 3];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int i1 = triangles[i], i2 = triangles[i + 1], i3 = triangles[i + 2];
                Vector3 normal = Vector3.Cross(vertices[i2] - vertices[i1], vertices[i3] - vertices[i1]).normalized;
                int triIndex = i / 3;
                triNormals[subMesh][triIndex] = normal;
                foreach (int v in new[] { i1, i2, i3 })
                {
                    List<int[]> entries;
                    if (!corners.TryGetValue(vertices[v], out entries))
                    {
                        entries = new List<int[]>(4);
                        corners.Add(vertices[v], entries);
                    }
                    entries.Add(new[] { subMesh, triIndex, v });
                }
            }
        }

        foreach (List<int[]> entries in corners.Values)
        {
            foreach (int[] lhs in entries)
            {
                Vector3 sum = Vector3.zero;
                Vector3 own = triNormals[lhs[0]][lhs[1]];
                foreach (int[] rhs in entries)
                {
                    Vector3 other = triNormals[rhs[0]][rhs[1]];
                    if (lhs[2] == rhs[2] || Vector3.Dot(own, other) >= cosineThreshold)
                        sum += other;
                }
                normals[lhs[2]] = sum.normalized;
            }
        }

        mesh.normals = normals;
    }
}
