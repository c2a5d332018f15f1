/*
 * Finds groups of vertices that share a position and returns the index lists of each group.
 * GetSameValuePts takes the bounding box of all vertices and splits it into a 10×10×10 grid of Box
 * cells. It drops each vertex into one cell, then compares vertices only with others in the same
 * cell using checkPtsEqual.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HDAvatarEditer
{
public static class AlgorithmHelprt
{
    public struct Box
    {
        public Vector3 lefDownCorner;
        public Vector3 rightUpCorner;
        public List<vetexInfo> vetex;
    }
    /// <summary>
    /// Pairs a position with its index in the source array; the indices are what the output groups
    /// hold.
    /// </summary>
    public struct vetexInfo
    {
        public Vector3 point;
        public int     index;
    }
    const int splitSize = 10;
    const float eps = 0.001f;

    public static void GetSameValuePts(Vector3[] srcVetex, out List<List<int>> sameValuepts)
    {
        List<Box> boxs = new List<Box>();
        float xMin, xMax, yMin, yMax, zMin, zMax;
        // Bounds start at extremes so the first vertex sets them; an empty array places no
        // vertices and gives an empty result.
        xMin = yMin = zMin = 10000000.0f;
        xMax = yMax = zMax = -10000000.0f;
        for (int i = 0; i < srcVetex.Length; ++i)
        {
            if (srcVetex[i].x < xMin) xMin = srcVetex[i].x;
            if (srcVetex[i].x > xMax) xMax = srcVetex[i].x;

            if (srcVetex[i].y < yMin) yMin = srcVetex[i].y;
            if (srcVetex[i].y > yMax) yMax = srcVetex[i].y;

            if (srcVetex[i].z < zMin) zMin = srcVetex[i].z;
            if (srcVetex[i].z > zMax) zMax = srcVetex[i].z;
        }
        float xzone, yzone, zzone;
        // Each cell is a tenth of the extent per axis, e.g. x from 0 to 2 gives xzone 0.2.
        xzone = (xMax - xMin) / 10;
        yzone = (yMax - yMin) / 10;
        zzone = (zMax - zMin) / 10;

        float tempX, tempY, tempZ;

        // Cells are appended with X outermost, then Y, then Z, so cell (x,y,z) sits at x*100 +
        // y*10 + z, the same formula used when placing vertices.
        tempX = xMin; tempY = yMin; tempZ = zMin;

        //类似线性索引的方式放入
        for (int j = 0; j < splitSize; ++j)
        {
            tempY = yMin;
            for (int k = 0; k < splitSize; ++k)
            {
                tempZ = zMin;
                for (int i = 0; i < splitSize; ++i)
                {
                    Box tempBox;
                    tempBox.vetex = new List<vetexInfo>();
                    tempBox.lefDownCorner = new Vector3(tempX, tempY, tempZ);
                    tempBox.rightUpCorner = new Vector3(tempX + xzone, tempY + yzone, tempZ + zzone);
                    tempZ += zzone;
                    boxs.Add(tempBox);
                }
                tempY += yzone;
            }
            tempX += xzone;
        }

        //寻找每个点进入的区间
        for (int i = 0; i < srcVetex.Length; ++i)
        {

            var A = srcVetex[i];
            var temp = A - new Vector3(xMin, yMin, zMin);
            // A zero extent skips the division, so the offset stays 0 and every vertex lands in
            // cell 0 on that axis.
            if (xzone > 0) temp.x /= xzone;
            if (yzone > 0) temp.y /= yzone;
            if (zzone > 0) temp.z /= zzone;

            int i1 = (int)temp.x;
            int j1 = (int)temp.y;
            int k1 = (int)temp.z;

            // A vertex on the max face maps to 10, so it is clamped to 9: with xzone 0.2, x = 2
            // gives 10 → 9, while x = 0.5 gives 2.
            i1 = Mathf.Min(i1, 9);
            j1 = Mathf.Min(j1, 9);
            k1 = Mathf.Min(k1, 9);
            int trueIndex = i1 * splitSize * splitSize + j1 * splitSize + k1;

            vetexInfo tempVetex;
            tempVetex.index = i;
            tempVetex.point = A;

            if (trueIndex >= boxs.Count)
            {
                UnityEngine.Debug.Log("ERROR : trueIndex max:" + trueIndex);
                break;
            }
            boxs[trueIndex].vetex.Add(tempVetex);
        }


        //每个盒子进行顶点匹配
        sameValuepts = new List<List<int>>();
        // Within each cell the first unmarked vertex opens a new group, and later unmarked
        // vertices equal to it are marked and appended.
        for (int i = 0; i < boxs.Count; ++i)
        {
            Box tempBox = boxs[i];
            bool[] sign = new bool[tempBox.vetex.Count];
            int a = 0;
            for (int j = 0; j < tempBox.vetex.Count - 1; ++j)
            {
                if (!sign[j])
                {
                    List<int> temp = new List<int>();
                    sameValuepts.Add(temp);
                    a = sameValuepts.Count - 1;
                    sameValuepts[a].Add(tempBox.vetex[j].index);
                    sign[j] = true;
                }

                for (int k = j + 1; k < tempBox.vetex.Count; ++k)
                {
                    if (!sign[k] && checkPtsEqual(tempBox.vetex[k].point, tempBox.vetex[j].point))
                    {
                        sign[k] = true;
                        sameValuepts[a].Add(tempBox.vetex[k].index);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unity's Vector3 == counts vectors as equal when they differ by less than a tiny tolerance,
    /// not by exact float equality.
    /// </summary>
    static bool checkPtsEqual(Vector3 A, Vector3 B)
    {
        return A == B;
    }
}
}
