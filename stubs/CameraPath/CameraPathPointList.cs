// Stands in for Camera Path Animator's CameraPathPointList: the base of a path's lists of points (orientations,
// speeds, field of view, events), each of which can be switched off.
using System.Collections.Generic;

public class CameraPathPointList<T>
{
    internal readonly List<T> points = new List<T>();

    public bool listEnabled = true;

    public int numberOfPoints
    {
        get { return points.Count; }
    }

    public T this[int index]
    {
        get { return points[index]; }
    }
}
