// Stands in for KDTree's point sorting: orders point indices by one coordinate of their points.
using System.Collections.Generic;
using UnityEngine;

internal class KDAxisComparer : IComparer<int>
{
    private readonly Vector3[] points;
    private readonly int axis;

    public KDAxisComparer(Vector3[] points, int axis)
    {
        this.points = points;
        this.axis = axis;
    }

    public int Compare(int a, int b)
    {
        return points[a][axis].CompareTo(points[b][axis]);
    }
}
