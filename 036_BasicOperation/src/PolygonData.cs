/*
 * Stores a polygon as an ordered list of 2D vertices and finds the vertex that reaches farthest
 * along a direction, the support query that PolygonAlgrithom's intersection test uses.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BasicOperation
{
    public class PolygonData
    {
        public List<Vector2> points = new List<Vector2>();
        

        public Vector2 GetFarthestPoint(Vector2 dir)
        {
            Vector2 pointResult = Vector2.zero;
            // An empty list returns Vector2.zero. On ties the earlier vertex is kept, because only
            // a strictly larger dot product replaces it.
            if (points.Count > 0)
            {
                pointResult = points[0];
                double max = Vector2.Dot(pointResult, dir);   //与法向量的乘积
                for (int i = 1; i < points.Count; i++)
                {
                    Vector2 temp = points[i];
                    double ret = Vector2.Dot(temp, dir);
                    if (ret > max)
                    {
                        max = ret;
                        pointResult = temp;
                    }
                }
            }
            return pointResult;
        }
    }
}
