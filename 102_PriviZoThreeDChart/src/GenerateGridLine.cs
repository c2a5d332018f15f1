/*
 * Builds one combined mesh of thin eight-sided tubes that form a chart grid in the XY plane,
 * centred on the origin. GetModel calls VerticalCylinder for each vertical line,
 * HorizontalCylinder for each horizontal line and Corner for one joint, appending their vertices,
 * UVs and indices in that order. Each helper receives the current vertex count, so its indices
 * point into the combined list. Every helper emits unshared vertices, three per triangle, numbered
 * sequentially from that offset. The result goes onto a new or reused GameObject that has a
 * MeshFilter and a MeshRenderer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    public class GenerateGridLine
    {
        private const int TOTAL_SECTOR_COUNT = 8;

        /// <summary>
        /// A reused oldModel must have a MeshFilter, plus a MeshRenderer when addMaterial is true.
        /// A tick count of n splits that direction into n + 1 equal steps.
        /// </summary>
        public static GameObject GetModel(GameObject oldModel, float width, float height, float lineRadius, int horizontalTickCount, int verticalTickCount, Material material, bool addMaterial=true)
        {
            // Example: width 10 with 4 horizontal ticks gives a step of 2.
            float horizontalStep = width / (horizontalTickCount + 1);
            float verticalStep = height / (verticalTickCount + 1);

            float heightHalf = height * 0.5f;
            float widthHalf = width * 0.5f;

            // The first line sits one step in from the left and bottom edges, so -widthHalf and
            // -heightHalf get no line of their own.
            float cylinderXPosition = -widthHalf + horizontalStep;
            float cylinderYPosition = -heightHalf + verticalStep;

            List<Vector3> newVertices = new List<Vector3>();
            List<int> newTriangles = new List<int>();
            List<Vector2> newuv = new List<Vector2>();

            // i runs from 1 to horizontalTickCount + 1, giving one vertical line per tick plus one
            // on the right edge. With width 10 and 4 ticks, the lines fall at x = -3, -1, 1, 3 and
            // 5.
            int endTick = horizontalTickCount + 2;
            for (int i = 1; i < endTick; ++i)
            {
                List<Vector3> newOneVertices;
                List<int> newOneTriangles;
                List<Vector2> newOneUV;
                // newVertices.Count is read before appending, so the helper's indices start where
                // its vertices will land.
                VerticalCylinder(lineRadius, heightHalf, cylinderXPosition, newVertices.Count, out newOneVertices, out newOneTriangles, out newOneUV);

                newVertices.AddRange(newOneVertices.ToArray());
                newTriangles.AddRange(newOneTriangles.ToArray());
                newuv.AddRange(newOneUV.ToArray());

                cylinderXPosition += horizontalStep;
            }

            // This gives verticalTickCount + 1 horizontal lines, the last on the top edge at
            // +heightHalf.
            endTick = verticalTickCount + 2;
            for(int i=1; i<endTick; ++i)
            {
                List<Vector3> newOneVertices;
                List<int> newOneTriangles;
                List<Vector2> newOneUV;
                HorizontalCylinder(lineRadius, widthHalf, cylinderYPosition, newVertices.Count, out newOneVertices, out newOneTriangles, out newOneUV);

                newVertices.AddRange(newOneVertices.ToArray());
                newTriangles.AddRange(newOneTriangles.ToArray());
                newuv.AddRange(newOneUV.ToArray());

                cylinderYPosition += verticalStep;
            }

            // The loop runs once with i = 0. Corner therefore gets rotateAngle 0 and joins only
            // the top-right point (widthHalf, heightHalf), where the rightmost vertical line and
            // the topmost horizontal line end.
            for(int i=0; i<1; ++i)
            {
                List<Vector3> newOneVertices;
                List<int> newOneTriangles;
                List<Vector2> newOneUV;
                Corner(lineRadius, newVertices.Count, i * 90, widthHalf, heightHalf, out newOneVertices, out newOneTriangles, out newOneUV);

                newVertices.AddRange(newOneVertices.ToArray());
                newTriangles.AddRange(newOneTriangles.ToArray());
                newuv.AddRange(newOneUV.ToArray());
            }

            bool newCreate = false;
            GameObject newModel = oldModel;

            if (newModel == null)
            {
                newCreate = true;
                // A newly created grid gets no MeshCollider, and none is updated below.
                newModel = new GameObject("GridLine", typeof(MeshFilter), typeof(MeshRenderer));
            }

            Mesh newMesh = null;
            if (newCreate)
            {
                newMesh = new Mesh();
                newMesh.vertices = newVertices.ToArray();
                newMesh.triangles = newTriangles.ToArray();

                MeshFilter meshFilter = newModel.GetComponent<MeshFilter>();
                meshFilter.mesh = newMesh;
            }
            else
            {
                MeshFilter meshFilter = newModel.GetComponent<MeshFilter>();
                // Clearing the mesh instance first lets the vertex count change without old
                // indices going out of range.
                newMesh = meshFilter.mesh;
                newMesh.Clear();
                newMesh.vertices = newVertices.ToArray();
                newMesh.triangles = newTriangles.ToArray();
            }

            // No vertex is shared between triangles, so each tube face keeps a flat normal.
            newMesh.uv = newuv.ToArray();
            newMesh.RecalculateBounds();
            newMesh.RecalculateNormals();

            if (addMaterial)
            {
                MeshRenderer meshRenderer = newModel.GetComponent<MeshRenderer>();
                meshRenderer.material = material;
            }
            return newModel;
        }

        /// <summary>
        /// Emits the side wall of an open tube along Y at x = xPosition, z = 0, from -halfHeight to
        /// +halfHeight: 8 slices of 45 degrees, two triangles each, 48 vertices in all. Rim points
        /// are x = xPosition + radius·sinθ and z = radius·cosθ, starting at θ = 0, the point
        /// (xPosition, ·, radius).
        /// </summary>
        public static void VerticalCylinder(float radius, float halfHeight, float xPosition, int trianglesStartIndex, out List<Vector3> vertices, out List<int> triangles, out List<Vector2> uv)
        {
            float totalSectorAngle = 360;
            float sectorAngle = 45;
            int sectorCount = 8;
            
            float arcAngle = sectorAngle * Mathf.Deg2Rad;
            float invertRadius = (1 / radius) * 0.5f;

            Vector2 lastUV = new Vector2(0.5f, 1);
            // Side u starts at 1 and drops by 0.125 per slice to 0 at the seam; v is 1 at the top
            // and 0 at the bottom.
            float lastCoordX = 1;

            Vector3 upCenter = new Vector3(xPosition, halfHeight, 0);
            Vector3 upFirstPoint = new Vector3(xPosition, halfHeight, radius);
            vertices = new List<Vector3>(sectorCount * 2 * 3);
            uv = new List<Vector2>(vertices.Count);

            //The lower point of cylinder
            Vector3 downCenter = new Vector3(xPosition, -halfHeight, 0);
            Vector3 downFirstPoint = new Vector3(xPosition, -halfHeight, radius);
            
            for (int i = 1; i <= sectorCount; ++i)
            {
                float coordX = 0;

                float centerX;
                float centerY;

                // The last slice takes whatever angle is left of 360, which closes the ring. With
                // 45-degree slices that remainder is 45, so 7·45 + 45 = 360 degrees, and u is set
                // to exactly 0.
                if (i == sectorCount)
                {
                    float realSectorAngle = totalSectorAngle - sectorAngle * (sectorCount - 1);
                    centerX = radius * Mathf.Sin((i - 1) * arcAngle + realSectorAngle * Mathf.Deg2Rad);
                    centerY = radius * Mathf.Cos((i - 1) * arcAngle + realSectorAngle * Mathf.Deg2Rad);
                    coordX = 0;
                }
                else
                {
                    centerX = radius * Mathf.Sin(i * arcAngle);
                    centerY = radius * Mathf.Cos(i * arcAngle);
                    coordX = 1 - sectorAngle * i / totalSectorAngle;
                }

                // The triangles below are wound (up-first, down-first, down-second), which makes
                // their front faces point away from the tube's axis.
                Vector3 upSecondPoint = new Vector3((centerX + xPosition), halfHeight, centerY);
                Vector3 downSecondPoint = new Vector3((centerX + xPosition), -halfHeight, centerY);

                //Create triangle vertices
                vertices.Add(upFirstPoint);
                vertices.Add(downFirstPoint);
                vertices.Add(downSecondPoint);

                vertices.Add(upFirstPoint);
                vertices.Add(downSecondPoint);
                vertices.Add(upSecondPoint);

                Vector2 uvPoint = new Vector2(centerX * invertRadius + 0.5f, centerY * invertRadius + 0.5f);

                //Create triangle uvs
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

            // Indices run sequentially from trianglesStartIndex; 48 vertices give
            // trianglesStartIndex through trianglesStartIndex + 47.
            triangles = new List<int>(vertices.Count);
            for (int i = 0; i < vertices.Count; i += 3)
            {
                triangles.Add(trianglesStartIndex + i);
                triangles.Add(trianglesStartIndex + i + 1);
                triangles.Add(trianglesStartIndex + i + 2);
            }
        }

        /// <summary>
        /// Builds the same tube as VerticalCylinder but along X. It spans x from -halfHeight to
        /// +halfHeight at height yPosition, with rim points y = yPosition + radius·sinθ and z =
        /// radius·cosθ. GetModel passes widthHalf here, so each line runs the full grid width.
        /// </summary>
        private static void HorizontalCylinder(float radius, float halfHeight, float yPosition, int trianglesStartIndex, out List<Vector3> vertices, out List<int> triangles, out List<Vector2> uv)
        {
            float totalSectorAngle = 360;
            float sectorAngle = 45;
            int sectorCount = 8;
            
            float arcAngle = sectorAngle * Mathf.Deg2Rad;
            
            float invertRadius = (1 / radius) * 0.5f;

            Vector2 lastUV = new Vector2(0.5f, 1);
            // Here u rises from 0 by 0.125 per slice, with the last slice forced to exactly 1.
            float lastCoordX = 0;

            //The top point of cylinder
            Vector3 upCenter = new Vector3(halfHeight, yPosition, 0);
            //The first rectangle first point of the upper circle, the lower circle
            Vector3 upFirstPoint = new Vector3(halfHeight, yPosition, radius);
            vertices = new List<Vector3>(sectorCount * 2 * 3);
            uv = new List<Vector2>(vertices.Count);

            //The lower point of cylinder
            Vector3 downCenter = new Vector3(-halfHeight, yPosition, 0);
            Vector3 downFirstPoint = new Vector3(-halfHeight, yPosition, radius);

            for (int i = 1; i <= sectorCount; ++i)
            {
                float coordX = 0;
                float centerX;
                float centerY;

                if (i == sectorCount)
                {
                    float realSectorAngle = totalSectorAngle - sectorAngle * (sectorCount - 1);
                    centerX = radius * Mathf.Sin((i - 1) * arcAngle + realSectorAngle * Mathf.Deg2Rad);
                    centerY = radius * Mathf.Cos((i - 1) * arcAngle + realSectorAngle * Mathf.Deg2Rad);
                    coordX = 1;
                }
                else
                {
                    centerX = radius * Mathf.Sin(i * arcAngle);
                    centerY = radius * Mathf.Cos(i * arcAngle);
                    coordX = sectorAngle * i / totalSectorAngle;
                }

                // The "up" end is +x. The vertices below are listed (down-second, down-first,
                // up-first), the reverse of VerticalCylinder, which keeps the front faces pointing
                // away from the axis for this orientation.
                Vector3 upSecondPoint = new Vector3(halfHeight, (centerX + yPosition), centerY);
                Vector3 downSecondPoint = new Vector3(-halfHeight, (centerX + yPosition), centerY);

                //Create triangle vertices
                vertices.Add(downSecondPoint);
                vertices.Add(downFirstPoint);
                vertices.Add(upFirstPoint);

                vertices.Add(downSecondPoint);
                vertices.Add(upFirstPoint);
                vertices.Add(upSecondPoint);

                Vector2 uvPoint = new Vector2(centerX * invertRadius + 0.5f, centerY * invertRadius + 0.5f);

                //Create triangle uvs
                uv.Add(new Vector2(lastCoordX, 1f));
                uv.Add(new Vector2(lastCoordX, 0));
                uv.Add(new Vector2(coordX, 0));
                uv.Add(new Vector2(lastCoordX, 1f));
                uv.Add(new Vector2(coordX, 0));
                uv.Add(new Vector2(coordX, 1f));

                upFirstPoint = upSecondPoint;
                downFirstPoint = downSecondPoint;

                lastUV = uvPoint;
                lastCoordX = coordX;
            }

            triangles = new List<int>(vertices.Count);
            for (int i = 0; i < vertices.Count; i += 3)
            {
                triangles.Add(trianglesStartIndex + i);
                triangles.Add(trianglesStartIndex + i + 1);
                triangles.Add(trianglesStartIndex + i + 2);
            }
        }

        /// <summary>
        /// Fills the outer half of the joint where a horizontal tube ends at x = xPosition and a
        /// vertical tube ends at y = yPosition. For θ stepping 45 degrees up to 180, second follows
        /// the horizontal tube's end ring (y = yPosition + radius·sinθ) and third follows the
        /// vertical tube's end ring (x = xPosition + radius·sinθ). Both start at the shared point
        /// (xPosition, yPosition, radius), and each step adds two triangles across the band between
        /// the rings.
        /// </summary>
        private static void Corner(float radius, int trianglesStartIndex, int rotateAngle, float xPosition, float yPosition, out List<Vector3> vertices, out List<int> triangles, out List<Vector2> uv)
        {
            vertices = new List<Vector3>();
            triangles = new List<int>();
            uv = new List<Vector2>();
            float totalSectorAngle = 180;
            float sectorAngle = 45.0f;
            // 180 / 45 gives 4 slices; the last slice takes any remainder.
            int sectorCount = Mathf.CeilToInt(totalSectorAngle / sectorAngle);
            
            float arcAngle = sectorAngle * Mathf.Deg2Rad;

            Vector3 center = new Vector3(xPosition, yPosition, radius);
            Vector3 first = center;

            // A nonzero rotateAngle turns every point by that many degrees about Vector3.back
            // around the origin.
            if (rotateAngle != 0)
            {
                center = Quaternion.AngleAxis(rotateAngle, Vector3.back) * center;
                first = center;
            }

            for (int i = 1; i <= sectorCount; ++i)
            {
                float coordX = 0;

                float centerX;
                float centerY;

                if (i == sectorCount)
                {
                    float realSectorAngle = totalSectorAngle - sectorAngle * (sectorCount - 1);
                    centerX = radius * Mathf.Sin((i - 1) * arcAngle + realSectorAngle * Mathf.Deg2Rad);
                    centerY = radius * Mathf.Cos((i - 1) * arcAngle + realSectorAngle * Mathf.Deg2Rad);
                    coordX = 1;
                }
                else
                {
                    centerX = radius * Mathf.Sin(i * arcAngle);
                    centerY = radius * Mathf.Cos(i * arcAngle);
                    coordX = sectorAngle * i / totalSectorAngle;
                }

                Vector3 second = new Vector3(xPosition, centerX + yPosition, centerY);
                Vector3 third = new Vector3(centerX + xPosition, yPosition, centerY);

                if (rotateAngle != 0)
                {
                    second = Quaternion.AngleAxis(rotateAngle, Vector3.back) * second;
                    third = Quaternion.AngleAxis(rotateAngle, Vector3.back) * third;
                }

                vertices.Add(second);
                vertices.Add(first);
                vertices.Add(center);

                vertices.Add(second);
                vertices.Add(center);
                vertices.Add(third);

                // Vector3.one converts implicitly to the Vector2 (1, 1), so every corner vertex
                // samples the texture at (1, 1).
                uv.Add(Vector3.one);
                uv.Add(Vector3.one);
                uv.Add(Vector3.one);
                uv.Add(Vector3.one);
                uv.Add(Vector3.one);
                uv.Add(Vector3.one);
                
                // The next step's triangles start from this step's two points.
                first = second;
                center = third;
            }

            triangles = new List<int>(vertices.Count);
            for (int i = 0; i < vertices.Count; i += 3)
            {
                triangles.Add(trianglesStartIndex + i);
                triangles.Add(trianglesStartIndex + i + 1);
                triangles.Add(trianglesStartIndex + i + 2);
            }
        }
    }
}
