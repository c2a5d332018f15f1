// Stands in for KDTree's KDTree: a k-d tree over a set of points; leaves hold at most the given number of points.
using System;
using UnityEngine;

public class KDTree
{
    internal readonly Vector3[] points;
    internal readonly int[] permutation;
    internal readonly KDNode root;
    private readonly int maxPointsPerLeafNode;

    public KDTree(Vector3[] points, int maxPointsPerLeafNode = 32)
    {
        this.points = points;
        this.maxPointsPerLeafNode = Math.Max(1, maxPointsPerLeafNode);
        permutation = new int[points.Length];
        for (int i = 0; i < permutation.Length; i++)
        {
            permutation[i] = i;
        }
        root = Build(0, points.Length);
    }

    // Splits the range on its widest axis at the median.
    private KDNode Build(int start, int end)
    {
        var node = new KDNode { start = start, end = end };
        if (end - start <= maxPointsPerLeafNode)
        {
            return node;
        }
        Vector3 min = points[permutation[start]], max = min;
        for (int i = start + 1; i < end; i++)
        {
            min = Vector3.Min(min, points[permutation[i]]);
            max = Vector3.Max(max, points[permutation[i]]);
        }
        Vector3 size = max - min;
        node.axis = size.x >= size.y && size.x >= size.z ? 0 : size.y >= size.z ? 1 : 2;
        int axis = node.axis;
        Array.Sort(permutation, start, end - start, new KDAxisComparer(points, axis));
        int middle = (start + end) / 2;
        node.split = points[permutation[middle]][axis];
        node.left = Build(start, middle);
        node.right = Build(middle, end);
        return node;
    }
}
